using UnityEngine;
using System;
using dalviren;

public class test : MonoBehaviour {
	// Use this for initialization
	void Start () {
		//先创建初始
		int[] array0=new int[30];
		for (int i = 0; i < array0.Length; i++) {
			array0[i]=i;
		}
		//再复制到另一个数组
		int[] array1=new int[30];
		// Array.Copy copies the values, so writing to array1 leaves array0 unchanged.
		Array.Copy(array0,array1,30);
		//对复制的re进行修改
		array1[2]=100000;
		Debug.LogWarning("iArr的值为"+array0[2]);//可以看到初始值没有被修改过
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
