/*
 * Abstract base for configuration classes that fill themselves from a parsed XML element, plus a
 * plain record holding an ID, nine string values and a description.
 */
using System.Security;
using UnityEngine;
using Mono.Xml;

public abstract class ConfigBase
{
	protected ConfigBase()
	{
	}
	
	public abstract bool Load(SecurityElement element);
}



	public class GameSettingData
	{
		public int _ID;
		public string _value1;
		public string _value2;
		public string _value3;
		public string _value4;
		public string _value5;
		public string _value6;
		public string _value7;
		public string _value8;
		public string _value9;
		
		public string _desc;
	}
