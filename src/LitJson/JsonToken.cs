/*
 * Token kinds a JSON reader reports, from structural markers to scalar values and null.
 */
namespace LitJson
{
	public enum JsonToken {
		None,
		
		ObjectStart,
		PropertyName,
		ObjectEnd,
		
		ArrayStart,
		ArrayEnd,
		
		Int,
		Long,
		Double,
		
		String,
		
		Boolean,
		Null
	}
}
