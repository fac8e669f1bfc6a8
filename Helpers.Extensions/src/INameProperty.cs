/*
 * Contract for any type exposing a readable and writable string Name.
 */
namespace Helpers.Extensions
{
	public interface INameProperty
	{
		string Name { get; set; }
	}
}
