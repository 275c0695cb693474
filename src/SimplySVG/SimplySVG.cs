/*
 * Log levels numbered 0 to 3, and an interface for reading and adding style attributes.
 */
namespace SimplySVG
{
	public enum LogLevel{
		CRITICALS, 
		ERRORS, 
		ERRORS_AND_WARNINGS, 
		ERRORS_WARNINGS_AND_INFO
	};

	public interface SVGStylable{
		SimplySVG.Helpers.GraphicalAttributes GetLocalAttributes();
		bool AddStyleAttribute(string attributeName, string attributeValue);
	}
}
