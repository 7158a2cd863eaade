/*
 * Carries the result of an intersection test: the crossing point and the time along the tested
 * segment, line or ray. A NaN DeltaTime means no hit. The bool conversions and the true/false
 * operators let a Hit be tested directly in an if and be built from a bool.
 */
using System.Runtime.InteropServices;
using bririlin.unity.type;

namespace bririlin.unity.math{
	[StructLayout(LayoutKind.Sequential, Size=1)]
	public struct Hit{
		public Hit(bool isHit){
			// Assigning this first fully initializes the struct, which must happen before its
			// auto-property setters can be called.
			this = new Hit();
			CrossPoint = new PointF(float.NaN, float.NaN, float.NaN);
			// A hit built from true has time 1 but an all-NaN crossing point.
			if(isHit)
				DeltaTime = 1;
			else
				DeltaTime = float.NaN;
		}
		
		public Hit(PointF cross, float deltaTime = 1.0f){
			this = new Hit();
			CrossPoint = cross;
			DeltaTime = deltaTime;
		}
		
		public Hit(float x, float y, float h, float deltaTime){
			this = new Hit();
			CrossPoint = new PointF(x, y, h);
			DeltaTime = deltaTime;
		}
		
		/// <summary>
		/// 交差点.
		/// </summary>
		/// <value>交差点.</value>
		public PointF CrossPoint {get; internal set;}
		/// <summary>
		/// Segment.P1-P2, Line.origin-normalized, Ray.origin-directionの交差点までの時間.
		/// </summary>
		/// <value>時間.</value>
		public float DeltaTime {get; internal set;}
		/// <summary>
		/// 衝突したか.
		/// </summary>
		/// <value><c>true</c> if this instance is hit; otherwise, <c>false</c>.</value>
		public bool IsHit{get {return(!float.IsNaN(DeltaTime));}}
		
		public static explicit operator bool(Hit hit){
			return(hit.IsHit);
		}
		
		public static implicit operator Hit(bool hit){
			return(new Hit(hit));
		}
		
		public static bool operator true(Hit b) { return(b.IsHit); }
		public static bool operator false(Hit b) { return(!b.IsHit); }
		public static bool operator !(Hit b) { return(!b.IsHit); }
	}
}
