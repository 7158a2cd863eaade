namespace main
{
	/// <summary>
	/// One unit conversion of AppData.ChangeMeasurementSystemF: a metric unit From, the US unit
	/// To, and the factor Mul that turns a From value into a To value.
	/// </summary>
	public class MeasurementSystem
	{
		public string From;
		public string To;
		public float Mul;

		public MeasurementSystem(string from, string to, float mul)
		{
			From = from;
			To = to;
			Mul = mul;
		}
	}
}
