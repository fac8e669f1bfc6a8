namespace MIBImport_WPFUI
{
    
}   
