/// <summary>
/// Support types for JSON conversion: a parser-context enum, delegates that export objects to a
/// writer or import values, a wrapper factory, and reflected member metadata.
/// </summary>
internal enum Condition
{
	InArray = 0,
	InObject = 1,
	NotAProperty = 2,
	Property = 3,
	Value = 4,
}

internal delegate void ExporterFunc(object obj, JsonWriter writer);

public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

internal delegate object ImporterFunc(object input);

public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

public delegate IJsonWrapper WrapperFactory();

internal struct PropertyMetadata
{
	public System.Reflection.MemberInfo Info;
	public bool IsField;
	public System.Type Type;
}
