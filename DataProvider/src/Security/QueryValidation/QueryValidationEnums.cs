namespace DataProvider.Security.QueryValidation
{
    /// <summary>
    /// The columns of DeviceSearchMetaData.xml, by their Enum attribute.
    /// </summary>
    public enum ColumnEnum
    {
        None = 0,
        DeviceName = 1,
        DeviceType = 2,
        ServiceTag = 3,
        IPAddress = 4
    }

    /// <summary>
    /// The operators of DeviceSearchMetaData.xml, by their Enum attribute.
    /// </summary>
    public enum OperatorEnum
    {
        None = 0,
        Is = 1,
        IsNot = 2,
        Contains = 3,
        BeginsWith = 4,
        EndsWith = 5,
        GreaterThan = 6,
        LessThan = 7,
        NotContains = 8
    }

    /// <summary>
    /// The connectors of DeviceSearchMetaData.xml, by their Enum attribute.
    /// </summary>
    public enum LogicalOperatorEnum
    {
        None = 0,
        And = 1,
        Or = 2
    }

    public enum ColumnType
    {
        Enum,
        String,
        Unknown
    }

    public enum OperatorType
    {
        OpString,
        OpEnumInt,
        OpEnumString,
        OpInt
    }
}
