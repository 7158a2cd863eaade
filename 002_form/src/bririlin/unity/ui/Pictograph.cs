/*
 * Holds a keyed Seb drawing with its frame, wait, position, margin and an identity Matrix as its
 * transform.
 */
using System;

namespace bririlin.unity.ui {
public class Pictograph {
	private string key_;

	internal Pictograph(string key, Seb seb, int frame = -1, int wait = 1, int x = 0, int y = 0, int margin = 0) {
		key_ = key;
		Seb = seb;
		Frame = frame;
		Wait = wait;
		X = x;
		Y = y;
		Margin = margin;
		// Wait is raised to at least 1, so 0 or negative values become 1.
		if(Wait < 1) {
			Wait = 1;
		}
		Transform = new Matrix();
	}
	public String Key {
		get { return key_; }
	}
	public Seb Seb {
		get; set;
	}
	public int Frame {
		get; set;
	}
	public int Wait {
		get; set;
	}
	public int X {
		get; set;
	}
	public int Y {
		get; set;
	}
	public int Margin {
		get; set;
	}
	public Matrix Transform {
		get; set;
	}
}

}
