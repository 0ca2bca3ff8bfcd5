// Stands in for the Boomlagoon.JSON plug-in: the kind of value a JSONValue holds.
namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}
}
