/*
 * Declares a string and a file stream as static fields, and an Init method with an empty body.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
public class AssetDownLoadManager {	
	public static string up;
	public static FileStream fileStream;

	public static void Init()
	{
	}

	
}
