namespace Leguar.TotalJSON
{
	using System;

	/// <summary>
	/// This attribute is used to indicate that field should be excluded in JSON serialization.
	/// </summary>
	[AttributeUsage(  AttributeTargets.Field,  Inherited=false  )]
	public sealed class ExcludeFromJSONSerializeAttribute : Attribute{}
}
