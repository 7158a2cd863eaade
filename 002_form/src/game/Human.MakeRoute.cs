/*
 * Builds the AI driving route for a Human from the cyclic array of course sections in
 * apdat_.mapRace_, appending RaceRouteNode entries to route_. Both paths build the same triangle:
 * each side edge is shifted inward by a percentage of the straight's width, the two shifted edges
 * are intersected at a crossing point, and both ends are clipped onto a line through the corner's
 * inner point. A circle is then blended between the triangle's inscribed and escribed circles
 * using targetSectionClipLine_. The nodes are placed from that circle, and the triangle and
 * circles are also written to triangle_, minCircle_, maxCircle_ and thisCircle_. MakeRoute appends
 * one node when the target section is a corner, or two nodes (entry and exit) when the current
 * section is a corner. RemakeRouteInStraight clears route_ and rebuilds only the single-node
 * corner case, and only when the current section is a straight.
 */
using bririlin.unity.util;
using bririlin.unity.math;
using bririlin.unity.m3d4.util3d;
using dalviren.bsp;
using java.lang;
using java.util;

using main;
using game.map;

namespace game
{
	public partial class Human : IBspObject
	{
		//ルートの生成
		public void	MakeRoute()
		{
			// Section indexes into map.course_ wrap with modulo, so the course is treated as a
			// closed loop.
			Map	map = apdat_.mapRace_;

			// Holds the node being built; in the straight branch it is reassigned for the second
			// node and for the flag loop.
			RaceRouteNode	make = null;

			// The casts below need the sections to alternate. When the target is a corner, the
			// current section must be a StraightNode; otherwise the current section must be a
			// CornerNode and the target a StraightNode, or the cast throws.
			if( map.course_[targetSection_].GetNodeType() == CourseNode.TYPE_CORNER ){
				//コーナー

				StraightNode	thisStraight = (StraightNode)map.course_[GetThisSection()];
				CornerNode		corner = (CornerNode)map.course_[targetSection_];
				// Wraps past the last section, e.g. with 12 sections and targetSection_ 11 the
				// next straight is (11+1)%12 = 0.
				StraightNode	nextStraight = (StraightNode)map.course_[(targetSection_+1)%map.course_.Length];

				// By default both straights' inside_ edges and the corner's innerPoint_ are used;
				// only inPt is read after this setup.
				Vector3D[]		inside = thisStraight.inside_;
				Vector3D[]		outside = nextStraight.inside_;
				Vector3D		inPt = corner.innerPoint_;
				Vector3D		outPt = corner.outerPoint_;

				//反転描画時は サイド位置、外と内が変わる
				int		rvsDirect = 1;
				// A reversed corner swaps to the outside_ edges and swaps the two corner points,
				// and rvsDirect = -1 flips the sign of the normal offsets below.
				if( corner.CheckReverse() ){
					inside = thisStraight.outside_;
					outside = nextStraight.outside_;
					inPt = corner.outerPoint_;
					outPt = corner.innerPoint_;
					rvsDirect = -1;
				}

				//内と外のオフセットを計算
				Vector3D		insideOffset = new Vector3D(
					thisStraight.normal_.GetX() * rvsDirect * thisStraight.width_ * targetSectionInLine_ / 100.0f,
					0.0f,
					thisStraight.normal_.GetZ() * rvsDirect * thisStraight.width_ * targetSectionInLine_ / 100.0f );

				// Each offset is a percentage of the straight's width along its normal, e.g. width
				// 80 and a line value of 25 give 80*25/100 = 20 units (negated when reversed);
				// inside uses targetSectionInLine_, outside uses targetSectionOutLine_.
				Vector3D		outsideOffset = new Vector3D(
					nextStraight.normal_.GetX() * rvsDirect * nextStraight.width_ * targetSectionOutLine_ / 100.0f,
					0.0f,
					nextStraight.normal_.GetZ() * rvsDirect * nextStraight.width_ * targetSectionOutLine_ / 100.0f );

				//交点を求める
				Vector3D		insideCross = new Vector3D(
					inside[0].GetX() + insideOffset.GetX(),
					0.0f,
					inside[0].GetZ() + insideOffset.GetZ() );
				// The inside line is anchored at inside[0] and the outside line at outside[1],
				// both moved by their offsets.
				Vector3D		outsideCross = new Vector3D(
					outside[1].GetX() + outsideOffset.GetX(),
					0.0f,
					outside[1].GetZ() + outsideOffset.GetZ() );

				// Each line is given by its anchor and a second point pushed 1000 units along that
				// straight's ROTATE8VECTOR entry, forward for the current straight and backward
				// for the next one; cross is where the two lines meet.
				Vector3D		cross = BririlinMath.GetCrossLine(
					insideCross,
					new Vector3D(
						inside[1].GetX() + insideOffset.GetX() + AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 1000.0f,
						0.0f,
						inside[1].GetZ() + insideOffset.GetZ() + AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 1000.0f ),
					outsideCross,
					new Vector3D(
						outside[0].GetX() + outsideOffset.GetX() - AppData.ROTATE8VECTOR[nextStraight.rotate_][0] * 1000.0f,
						0.0f,
						outside[0].GetZ() + outsideOffset.GetZ() - AppData.ROTATE8VECTOR[nextStraight.rotate_][1] * 1000.0f ) );

				//内頂点と外頂点をひらくため90度回転ベクトル
				Vector3D		vecOpen = new Vector3D();
				{
					// Adding 8 before the modulo maps negative rotations into 0..7, e.g. rotate_
					// -2 gives right 6, for rotate_ down to -8.
					int		right = ( corner.rotate_ + 8 ) % 8;
					int		sub;
					// For even right, vecOpen is a single table entry, e.g. inAngle_ 3 and right 4
					// give sub (3+2)%8 = 5.
					if( right % 2 == 0 ){
						sub = ( corner.inAngle_ + right / 2 ) % 8;
						vecOpen.Set(
							AppData.ROTATE8VECTOR[sub][0],
							0.0f,
							AppData.ROTATE8VECTOR[sub][1]
						);
					}else{
						// For odd right, vecOpen is the midpoint of two neighbouring entries, e.g.
						// inAngle_ 3 and right 5 give sub 5 and sub2 6; the averaged vector is not
						// renormalized.
						sub = ( corner.inAngle_ + right / 2 ) % 8;
						int		sub2 = ( sub + 1 ) % 8;
						vecOpen.Set(
							AppData.ROTATE8VECTOR[sub][0] + ( AppData.ROTATE8VECTOR[sub2][0] - AppData.ROTATE8VECTOR[sub][0] ) / 2.0f,
							0.0f,
							AppData.ROTATE8VECTOR[sub][1] + ( AppData.ROTATE8VECTOR[sub2][1] - AppData.ROTATE8VECTOR[sub][1] ) / 2.0f
						);
					}
				}

				//内側と外側の頂点間の線
				Vector3D		insideLine = new Vector3D(
					inPt.GetX() - vecOpen.GetX() * 1000.0f,
					0.0f,
					inPt.GetZ() - vecOpen.GetZ() * 1000.0f );
				// The two points lie 1000 units on either side of inPt along vecOpen, so together
				// they define one line through inPt.
				Vector3D		outsideLine = new Vector3D(
					inPt.GetX() + vecOpen.GetX() * 1000.0f,
					0.0f,
					inPt.GetZ() + vecOpen.GetZ() * 1000.0f );

				// Both ends are clipped onto the inPt line, each from the crossing of the two lines,
				// as the corner's best circle is made (Map.MakeBestCornerCircle).
				insideCross = BririlinMath.GetCrossLine( insideCross, cross, insideLine, outsideLine );
				// Both clips use the unclipped cross, which is never reassigned, so the two clips
				// can run in either order.
				outsideCross = BririlinMath.GetCrossLine( cross, outsideCross, insideLine, outsideLine );

				// Both circle arrays are read as [centre x, centre z, radius], and only their
				// first three entries are copied below.
				float[]	mixArr = AppData.GetInscribedCircle( insideCross.GetX(), insideCross.GetZ(), cross.GetX(), cross.GetZ(), outsideCross.GetX(), outsideCross.GetZ() );
				float[]	mixRadius = AppData.GetEscribedCircle( insideCross.GetX(), insideCross.GetZ(), cross.GetX(), cross.GetZ(), outsideCross.GetX(), outsideCross.GetZ(), 2 );

				// minCircle_, maxCircle_ and triangle_ are overwritten on every call; minCircle_
				// and maxCircle_ need at least three entries.
				JSystem.Arraycopy( mixArr, 0, minCircle_, 0, 3 );
				JSystem.Arraycopy( mixRadius, 0, maxCircle_, 0, 3 );

				triangle_[0] = insideCross;
				triangle_[1] = cross;
				triangle_[2] = outsideCross;


				// targetSectionClipLine_ 0 gives the escribed circle and 100 the inscribed one,
				// e.g. radii 300 and 100 with 25 give r = 300 + (100-300)*25/100 = 250.
				float	x = mixRadius[0] + ( mixArr[0] - mixRadius[0] ) * targetSectionClipLine_ / 100.0f;
				float	z = mixRadius[1] + ( mixArr[1] - mixRadius[1] ) * targetSectionClipLine_ / 100.0f;
				float	r = mixRadius[2] + ( mixArr[2] - mixRadius[2] ) * targetSectionClipLine_ / 100.0f;

				thisCircle_[0] = x;
				thisCircle_[1] = z;
				thisCircle_[2] = r;

				//ルートの終端はcross

				//corner.rotate_ 右向きは外側回る、左向きは内側回る
				float		len = BririlinMath.DotProduct( cross.GetX(), cross.GetZ(),
					cross.GetX() - AppData.ROTATE8VECTOR[thisStraight.rotate_][0], cross.GetZ() - AppData.ROTATE8VECTOR[thisStraight.rotate_][1], x, z );
				// The end point steps back from cross along the current straight's direction by
				// the value DotProduct returns for cross, a point one step back, and the blended
				// centre (x, z).
				float		endX = cross.GetX() - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * len;
				float		endZ = cross.GetZ() - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * len;

				// The node position sits 25 units before that end point, and the posture point
				// sits 50 units before it.
				make = new RaceRouteNode();
				make.pos_ = new float[]{
					endX - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 25,	//少しあとからカーブする
					endZ - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 25
				};
				make.posture_ = new float[]{
					endX - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 50,	//もっと後では姿勢は決める
					endZ - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 50
				};
				// The direction is the corner's inAngle_ entry, and the flag value depends on
				// whether CheckDrift() is true.
				make.vec_ = AppData.ROTATE8VECTOR[corner.inAngle_];
				if( CheckDrift() ){
					make.flag_ = 260;
				}else{
					make.flag_ = 132;
				}
				// The speed comes from the corner's entry limit, and the node records that
				// corner's section index.
				make.speed_ = GetCornerNodeMaxSpeed( targetSection_ );	//入り口の最高速度
				make.cornerSection_ = targetSection_;

				// route_ is not cleared here, so nodes are appended after any already queued.
				route_.AddElement( make );
			}else{
				//直線なら

				StraightNode	prevStraight = (StraightNode)map.course_[((GetThisSection()-1+map.course_.Length)%map.course_.Length)];
				// The previous index wraps backward, e.g. current section 0 of 12 gives
				// (0-1+12)%12 = 11.
				CornerNode		thisCorner = (CornerNode)map.course_[GetThisSection()];
				StraightNode	thisStraight = (StraightNode)map.course_[targetSection_];
				CornerNode		nextCorner = (CornerNode)map.course_[(targetSection_+1)%map.course_.Length];

				//直線でのお話
				Vector3D		front = BririlinMath.GetCrossPlane(
					prevStraight.outside_[0],
					prevStraight.outside_[1],
					new Vector3D( x_, 0.0f, y_ )
				);

				// front comes from GetCrossPlane on the previous straight's outside_ edge and the
				// body position (x_, y_), and length is the planar distance from the body to it.
				float			c1 = front.GetX()-x_;
				float			c2 = front.GetZ()-y_;
				float			length = FastMath.Sqrt( c1 * c1 + c2 * c2 );

				// This overwrites the stored line value with the body's lateral position as a
				// rounded percentage of width, e.g. length 30 and width 80 give (int)(37.5+0.5) =
				// 38, which becomes 100-38 = 62 for a non-reversed corner.
				targetSectionInLine_ = (int)( length * 100f / prevStraight.width_ + 0.5f );
				if( !thisCorner.CheckReverse() ){
					//反転じゃない場合は-100で適用
					targetSectionInLine_ = 100 - targetSectionInLine_;
				}

				Vector3D[]		inside = prevStraight.inside_;
				Vector3D[]		outside = thisStraight.inside_;
				Vector3D		inPt = thisCorner.innerPoint_;
				Vector3D		outPt = thisCorner.outerPoint_;

				//反転描画時は サイド位置、外と内が変わる
				int		rvsDirect = 1;
				// The reversal swap matches the corner branch, with the previous and target
				// straights standing in for the current and next ones.
				if( thisCorner.CheckReverse() ){
					inside = prevStraight.outside_;
					outside = thisStraight.outside_;
					inPt = thisCorner.outerPoint_;
					outPt = thisCorner.innerPoint_;
					rvsDirect = -1;
				}

				//内と外のオフセットを計算
				Vector3D		insideOffset = new Vector3D(
					prevStraight.normal_.GetX() * rvsDirect * prevStraight.width_ * targetSectionInLine_ / 100.0f,
					0.0f,
					prevStraight.normal_.GetZ() * rvsDirect * prevStraight.width_ * targetSectionInLine_ / 100.0f );

				Vector3D		outsideOffset = new Vector3D(
					thisStraight.normal_.GetX() * rvsDirect * thisStraight.width_ * targetSectionOutLine_ / 100.0f,
					0.0f,
					thisStraight.normal_.GetZ() * rvsDirect * thisStraight.width_ * targetSectionOutLine_ / 100.0f );

				// The entry node is added to route_ before it is filled in, so it stays queued
				// even on the early return below, with provisional speed 1.0 and flag 67.
				make = new RaceRouteNode();
				route_.AddElement( make );
				make.pos_ = new float[2];
				make.vec_ = AppData.ROTATE8VECTOR[thisCorner.inAngle_];
				make.speed_ = 1.0f;
				make.flag_ = 67;

				//交点を求める
				Vector3D		insideCross = new Vector3D(
					inside[0].GetX() + insideOffset.GetX(),
					0.0f,
					inside[0].GetZ() + insideOffset.GetZ() );
				Vector3D		outsideCross = new Vector3D(
					outside[1].GetX() + outsideOffset.GetX(),
					0.0f,
					outside[1].GetZ() + outsideOffset.GetZ() );

				Vector3D		cross = BririlinMath.GetCrossLine(
					insideCross,
					new Vector3D(
						inside[1].GetX() + insideOffset.GetX() + AppData.ROTATE8VECTOR[prevStraight.rotate_][0] * 1000.0f,
						0.0f,
						inside[1].GetZ() + insideOffset.GetZ() + AppData.ROTATE8VECTOR[prevStraight.rotate_][1] * 1000.0f ),
					outsideCross,
					new Vector3D(
						outside[0].GetX() + outsideOffset.GetX() - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 1000.0f,
						0.0f,
						outside[0].GetZ() + outsideOffset.GetZ() - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 1000.0f ) );

				//内頂点と外頂点をひらくため90度回転ベクトル
				Vector3D		vecOpen = new Vector3D();
				{
					int		right = ( thisCorner.rotate_ + 8 ) % 8;
					int		sub;
					if( right % 2 == 0 ){
						sub = ( thisCorner.inAngle_ + right / 2 ) % 8;
						vecOpen.Set(
							AppData.ROTATE8VECTOR[sub][0],
							0.0f,
							AppData.ROTATE8VECTOR[sub][1]
						);
					}else{
						sub = ( thisCorner.inAngle_ + right / 2 ) % 8;
						int		sub2 = ( sub + 1 ) % 8;
						vecOpen.Set(
							AppData.ROTATE8VECTOR[sub][0] + ( AppData.ROTATE8VECTOR[sub2][0] - AppData.ROTATE8VECTOR[sub][0] ) / 2.0f,
							0.0f,
							AppData.ROTATE8VECTOR[sub][1] + ( AppData.ROTATE8VECTOR[sub2][1] - AppData.ROTATE8VECTOR[sub][1] ) / 2.0f
						);
					}
				}

				//内側と外側の頂点間の線
				Vector3D		insideLine = new Vector3D(
					inPt.GetX() - vecOpen.GetX() * 1000.0f,
					0.0f,
					inPt.GetZ() - vecOpen.GetZ() * 1000.0f );
				Vector3D		outsideLine = new Vector3D(
					inPt.GetX() + vecOpen.GetX() * 1000.0f,
					0.0f,
					inPt.GetZ() + vecOpen.GetZ() * 1000.0f );

				// Same clipping as the corner branch: both ends onto the inPt line.
				insideCross = BririlinMath.GetCrossLine( insideCross, cross, insideLine, outsideLine );
				outsideCross = BririlinMath.GetCrossLine( cross, outsideCross, insideLine, outsideLine );

				float[]	cornerCircle = AppData.GetInscribedCircle( insideCross.GetX(), insideCross.GetZ(), cross.GetX(), cross.GetZ(), outsideCross.GetX(), outsideCross.GetZ() );
				// A radius under 1 ends the work: the node is aimed along outAngle_ and placed one
				// table step behind the body, no exit node is added, and minCircle_, maxCircle_,
				// triangle_ and thisCircle_ keep their earlier values.
				if( cornerCircle[2] < 1.0f ){
					//これ以上無理
					make.vec_ = AppData.ROTATE8VECTOR[thisCorner.outAngle_];
					make.pos_ = new float[]{ x_ - make.vec_[0],
						y_ - make.vec_[1] };
					make.flag_ = 4;
					return;
				}

				//袋小路
				float[]	mixRadius = AppData.GetEscribedCircle( insideCross.GetX(), insideCross.GetZ(), cross.GetX(), cross.GetZ(), outsideCross.GetX(), outsideCross.GetZ(), 2 );

				JSystem.Arraycopy( cornerCircle, 0, minCircle_, 0, 3 );
				JSystem.Arraycopy( mixRadius, 0, maxCircle_, 0, 3 );

				triangle_[0] = insideCross;
				triangle_[1] = cross;
				triangle_[2] = outsideCross;


				// This is the same blend by targetSectionClipLine_ as in the corner branch.
				float	x = mixRadius[0] + ( cornerCircle[0] - mixRadius[0] ) * targetSectionClipLine_ / 100.0f;
				float	z = mixRadius[1] + ( cornerCircle[1] - mixRadius[1] ) * targetSectionClipLine_ / 100.0f;
				float	r = mixRadius[2] + ( cornerCircle[2] - mixRadius[2] ) * targetSectionClipLine_ / 100.0f;

				// len is measured from the body along the previous straight's direction to the
				// blended centre; a negative value triggers a new blend percentage.
				float	len = BririlinMath.DotProduct( x_, y_,
					x_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][0], y_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][1], x, z );
				//特殊判定して、xが少し-になる場合がある
				if( len < 0.0f ){
					float	lenIn = BririlinMath.DotProduct( x_, y_,
						x_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][0], y_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][1], cornerCircle[0], cornerCircle[1] );
					float	lenOut = BririlinMath.DotProduct( x_, y_,
						x_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][0], y_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][1], mixRadius[0], mixRadius[1] );
					if( lenIn < 0.0f ){
						lenIn *= -1.0f;
					}
					if( lenOut < 0.0f ){
						lenOut *= -1.0f;
					}
					// The new percentage weights by the two centres' absolute distances, e.g.
					// lenIn 10 and lenOut 30 give 100 - 1000/40 = 75, a blend 75% toward the
					// inscribed circle.
					float	sum = lenOut + lenIn;
					float	newPer = 100.0f - ( lenIn * 100.0f ) / sum;
					x = mixRadius[0] + ( cornerCircle[0] - mixRadius[0] ) * newPer / 100.0f;
					z = mixRadius[1] + ( cornerCircle[1] - mixRadius[1] ) * newPer / 100.0f;
					r = mixRadius[2] + ( cornerCircle[2] - mixRadius[2] ) * newPer / 100.0f;
					len = BririlinMath.DotProduct( x_, y_,
						x_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][0], y_ + AppData.ROTATE8VECTOR[prevStraight.rotate_][1], x, z );
				}
				// The speed from radius and steering goes through AppData.ClampMax with the
				// current corner's maximum speed, and the result is shared by both nodes.
				float	speed = CalcSpeed( r, GetSteering() );
				speed = AppData.ClampMax( speed, GetCornerNodeMaxSpeed( GetThisSection() ) );

				thisCircle_[0] = x;
				thisCircle_[1] = z;
				thisCircle_[2] = r;

				make.speed_ = speed;
				make.cornerSection_ = GetThisSection();
				make.cornerRadius_ = r;
				make.cornerSteering_ = GetSteering();

				//次だが、体と目標を結んだ線上における、テクスチャ位置との交点
				len = BririlinMath.DotProduct( cross.GetX(), cross.GetZ(),
					cross.GetX() - AppData.ROTATE8VECTOR[prevStraight.rotate_][0], cross.GetZ() - AppData.ROTATE8VECTOR[prevStraight.rotate_][1], thisCircle_[0], thisCircle_[1] );
				// The entry point lies back from cross along the previous straight, by the value
				// DotProduct returns for the circle centre just stored in thisCircle_.
				make.pos_[0] = cross.GetX() - AppData.ROTATE8VECTOR[prevStraight.rotate_][0] * len;
				make.pos_[1] = cross.GetZ() - AppData.ROTATE8VECTOR[prevStraight.rotate_][1] * len;

				//ライン取りの保存
				make.line_ = targetSectionInLine_;
				// Straights 60 units wide or less keep the stored line between 15 and 85, e.g. 95
				// becomes 85.
				if( prevStraight.width_ <= 60 ){
					make.line_ = AppData.Clamp( make.line_, 15.0f, 85.0f );
				}

				// The exit node is aimed along the corner's outAngle_ with flag 15, and it takes
				// the same speed, radius and steering as the entry node.
				make = new RaceRouteNode();
				route_.AddElement( make );
				make.pos_ = new float[2];
				make.vec_ = AppData.ROTATE8VECTOR[thisCorner.outAngle_];
				make.flag_ = 15;
				make.speed_ = speed;
				make.cornerSection_ = GetThisSection();
				make.cornerRadius_ = r;
				make.cornerSteering_ = GetSteering();

				// The exit point goes forward from cross along the target straight; when |rotate_|
				// is 0 or 1 the distance is halved, e.g. 80 becomes 40.
				len = BririlinMath.DotProduct( cross.GetX(), cross.GetZ(),
					cross.GetX() + AppData.ROTATE8VECTOR[thisStraight.rotate_][0], cross.GetZ() + AppData.ROTATE8VECTOR[thisStraight.rotate_][1], x, z );
				//回転が大きいなら
				if( FastMath.Abs( thisCorner.rotate_ ) <= 1.0f ){
					len = len / 2.0f;
				}
				make.pos_[0] = cross.GetX() + AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * len;
				make.pos_[1] = cross.GetZ() + AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * len;

				// Only the exit node carries the circle; circleDirect_ is 1 when rotate_ is zero
				// or positive and -1 otherwise.
				make.circleRadius_ = r;
				make.circleCenter_ = new float[2];
				make.circleCenter_[0] = x;
				make.circleCenter_[1] = z;
				make.circleDirect_ = thisCorner.rotate_ >= 0 ? 1 : -1;

				//targetSection_ と targetSection_+2の角度
				int		testDir = nextCorner.outAngle_ - thisCorner.inAngle_;
				// The angle difference is wrapped into -3..4, e.g. outAngle_ 1 minus inAngle_ 6
				// gives -5, which becomes 3, and 7 becomes -1.
				if( testDir <= -4 ){
					testDir = 8 + testDir;
				}else if( testDir > 4 ){
					testDir -= 8;
				}
				// When the direction changes by at most one step, the next corner's inner point
				// (its outer point if reversed) is compared with inPt.
				if( -1 <= testDir && testDir <= 1 ){
					//直進する場合はセクション2つ先でちょろっと曲がってみたけど、ほぼ直進に近いな
					//外の端
					Vector3D		test = nextCorner.innerPoint_;
					if( nextCorner.CheckReverse() ){
						test = nextCorner.outerPoint_;
					}
					float		tmpX = test.GetX()-inPt.GetX();
					float		tmpZ = test.GetZ()-inPt.GetZ();
					float		len2 = tmpX * tmpX + tmpZ * tmpZ;

					// A squared distance under 40000 means the points are less than 200 units
					// apart.
					if( len2 < 40000.0f ){
						//回転を小さくしていい
						for( int i = 0 ; i < route_.Size() ; i++ ){
							// The flag is cleared on every node in route_, including nodes left
							// from earlier calls, not only the two added here.
							make = (RaceRouteNode)route_.ElementAt( i );
							make.flag_ = BitUtil.Off( make.flag_, 2 );
						}

					}
				}
			}
		}

		//直線のオズのみリメイク
		public void	RemakeRouteInStraight()
		{
			// This rebuilds from the current line values and does not recompute
			// targetSectionInLine_ from the body position.
			Map	map = apdat_.mapRace_;
			//直線じゃないなら使えない
			if( map.course_[GetThisSection()].GetNodeType() != CourseNode.TYPE_STRAIGHT ){
				// On a non-straight section route_ is left untouched.
				return;
			}

			// The route is cleared before the single node is built, so the rebuilt node is its
			// only entry; targetSection_ must be a corner for the cast below.
			route_.RemoveAllElements();

			RaceRouteNode	make = null;

			StraightNode	thisStraight = (StraightNode)map.course_[GetThisSection()];
			CornerNode		corner = (CornerNode)map.course_[targetSection_];
			StraightNode	nextStraight = (StraightNode)map.course_[(targetSection_+1)%map.course_.Length];

			// This setup repeats MakeRoute's corner branch: the current straight leads in and the
			// straight after the corner leads out.
			Vector3D[]		inside = thisStraight.inside_;
			Vector3D[]		outside = nextStraight.inside_;
			Vector3D		inPt = corner.innerPoint_;
			Vector3D		outPt = corner.outerPoint_;

			//反転描画時は サイド位置、外と内が変わる
			int		rvsDirect = 1;
			// Reversal swaps the edges and corner points and negates the offsets, as in MakeRoute.
			if( corner.CheckReverse() ){
				inside = thisStraight.outside_;
				outside = nextStraight.outside_;
				inPt = corner.outerPoint_;
				outPt = corner.innerPoint_;
				rvsDirect = -1;
			}

			//内と外のオフセットを計算
			Vector3D		insideOffset = new Vector3D(
				thisStraight.normal_.GetX() * rvsDirect * thisStraight.width_ * targetSectionInLine_ / 100.0f,
				0.0f,
				thisStraight.normal_.GetZ() * rvsDirect * thisStraight.width_ * targetSectionInLine_ / 100.0f );

			// The outside offset uses targetSectionOutLine_ against the next straight's width,
			// e.g. width 60 and 50 give 30 units.
			Vector3D		outsideOffset = new Vector3D(
				nextStraight.normal_.GetX() * rvsDirect * nextStraight.width_ * targetSectionOutLine_ / 100.0f,
				0.0f,
				nextStraight.normal_.GetZ() * rvsDirect * nextStraight.width_ * targetSectionOutLine_ / 100.0f );

			//交点を求める
			Vector3D		insideCross = new Vector3D(
				inside[0].GetX() + insideOffset.GetX(),
				0.0f,
				inside[0].GetZ() + insideOffset.GetZ() );
			Vector3D		outsideCross = new Vector3D(
				outside[1].GetX() + outsideOffset.GetX(),
				0.0f,
				outside[1].GetZ() + outsideOffset.GetZ() );

			// The offset edges are extended 1000 units along each straight's direction before they
			// are intersected.
			Vector3D		cross = BririlinMath.GetCrossLine(
				insideCross,
				new Vector3D(
					inside[1].GetX() + insideOffset.GetX() + AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 1000.0f,
					0.0f,
					inside[1].GetZ() + insideOffset.GetZ() + AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 1000.0f ),
				outsideCross,
				new Vector3D(
					outside[0].GetX() + outsideOffset.GetX() - AppData.ROTATE8VECTOR[nextStraight.rotate_][0] * 1000.0f,
					0.0f,
					outside[0].GetZ() + outsideOffset.GetZ() - AppData.ROTATE8VECTOR[nextStraight.rotate_][1] * 1000.0f ) );

			//内頂点と外頂点をひらくため90度回転ベクトル
			Vector3D		vecOpen = new Vector3D();
			{
				// Negative rotations are mapped into 0..7 here the same way as in MakeRoute.
				int		right = ( corner.rotate_ + 8 ) % 8;
				int		sub;
				if( right % 2 == 0 ){
					sub = ( corner.inAngle_ + right / 2 ) % 8;
					vecOpen.Set(
						AppData.ROTATE8VECTOR[sub][0],
						0.0f,
						AppData.ROTATE8VECTOR[sub][1]
					);
				}else{
					sub = ( corner.inAngle_ + right / 2 ) % 8;
					int		sub2 = ( sub + 1 ) % 8;
					vecOpen.Set(
						AppData.ROTATE8VECTOR[sub][0] + ( AppData.ROTATE8VECTOR[sub2][0] - AppData.ROTATE8VECTOR[sub][0] ) / 2.0f,
						0.0f,
						AppData.ROTATE8VECTOR[sub][1] + ( AppData.ROTATE8VECTOR[sub2][1] - AppData.ROTATE8VECTOR[sub][1] ) / 2.0f
					);
				}
			}

			//内側と外側の頂点間の線
			Vector3D		insideLine = new Vector3D(
				inPt.GetX() - vecOpen.GetX() * 1000.0f,
				0.0f,
				inPt.GetZ() - vecOpen.GetZ() * 1000.0f );
			// inPt and vecOpen define the clipping line.
			Vector3D		outsideLine = new Vector3D(
				inPt.GetX() + vecOpen.GetX() * 1000.0f,
				0.0f,
				inPt.GetZ() + vecOpen.GetZ() * 1000.0f );

			// The triangle ends are clipped onto the line through inPt.
			insideCross = BririlinMath.GetCrossLine( insideCross, cross, insideLine, outsideLine );
			outsideCross = BririlinMath.GetCrossLine( cross, outsideCross, insideLine, outsideLine );

			// The inscribed circle becomes minCircle_ and the escribed circle (argument 2) becomes
			// maxCircle_.
			float[]	mixArr = AppData.GetInscribedCircle( insideCross.GetX(), insideCross.GetZ(), cross.GetX(), cross.GetZ(), outsideCross.GetX(), outsideCross.GetZ() );
			float[]	mixRadius = AppData.GetEscribedCircle( insideCross.GetX(), insideCross.GetZ(), cross.GetX(), cross.GetZ(), outsideCross.GetX(), outsideCross.GetZ(), 2 );

			JSystem.Arraycopy( mixArr, 0, minCircle_, 0, 3 );
			JSystem.Arraycopy( mixRadius, 0, maxCircle_, 0, 3 );

			triangle_[0] = insideCross;
			triangle_[1] = cross;
			triangle_[2] = outsideCross;

			// 0 gives the escribed circle and 100 the inscribed one.
			float	x = mixRadius[0] + ( mixArr[0] - mixRadius[0] ) * targetSectionClipLine_ / 100.0f;
			float	z = mixRadius[1] + ( mixArr[1] - mixRadius[1] ) * targetSectionClipLine_ / 100.0f;
			float	r = mixRadius[2] + ( mixArr[2] - mixRadius[2] ) * targetSectionClipLine_ / 100.0f;

			thisCircle_[0] = x;
			thisCircle_[1] = z;
			thisCircle_[2] = r;

			//ルートの終端はcross

			//corner.rotate_ 右向きは外側回る、左向きは内側回る

			float		len = BririlinMath.DotProduct( cross.GetX(), cross.GetZ(),
				cross.GetX() - AppData.ROTATE8VECTOR[thisStraight.rotate_][0], cross.GetZ() - AppData.ROTATE8VECTOR[thisStraight.rotate_][1], x, z );
			// The end point is measured back from cross against the blended centre.
			float		endX = cross.GetX() - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * len;
			float		endZ = cross.GetZ() - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * len;

			// The node is placed 25 units before the end point, with its posture point 50 units
			// before it.
			make = new RaceRouteNode();
			make.pos_ = new float[]{
				endX - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 25,	//少しあとからカーブする
				endZ - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 25
			};
			make.posture_ = new float[]{
				endX - AppData.ROTATE8VECTOR[thisStraight.rotate_][0] * 50,	//もっと後では姿勢は決める
				endZ - AppData.ROTATE8VECTOR[thisStraight.rotate_][1] * 50
			};
			make.vec_ = AppData.ROTATE8VECTOR[corner.inAngle_];
			// CheckDrift() selects 260 or 132, the same two values as in MakeRoute.
			if( CheckDrift() ){
				make.flag_ = 260;
			}else{
				make.flag_ = 132;
			}

			// The speed and cornerSection_ come from targetSection_, the corner ahead.
			make.speed_ = GetCornerNodeMaxSpeed( targetSection_ );	//入り口の最高速度
			make.cornerSection_ = targetSection_;

			// After the clear above, this node is the only entry in route_.
			route_.AddElement( make );
		}
	}
}
