namespace Leguar.TotalJSON
{
	using System;

	/// <summary>
	/// This attribute is used to indicate that field should be included in JSON serialization.
	/// </summary>
	[AttributeUsage(  AttributeTargets.Field,  Inherited=false  )]
	public sealed class IncludeToJSONSerializeAttribute : Attribute{}
}
