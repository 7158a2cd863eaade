/*
 * Shows short colored messages rising from the middle of the screen for two seconds each. Add
 * queues a message stamped with the current time into one static list. Draw, called every frame,
 * ties each message to the form on top at its first draw and drops messages older than two
 * seconds, with a negative age, or whose form is no longer on top. It draws the rest with a dark
 * shadow and fading alpha; Clear empties the queue.
 */
using System;
using System.Collections.Generic;
using java.lang;
using bririlin;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using Math = System.Math;
using bririlin.unity.graph;
using bririlin.unity.surface;

namespace game.ui {
	public class Toast {
		/// <summary>
		/// A struct, so a copy read from the list must be written back after changes.
		/// </summary>
		private struct ToasMsg{
			public FormBase Form;
			public string Message;
			public long Time;
			public int Color;
			
			public ToasMsg( string msg, int color ){
				Form = null;
				Message = msg;
				Time = JSystem.CurrentTimeMillis();
				Color = color;
			}
		}
		
		private static List<ToasMsg> messages_ = new List<ToasMsg>();
		
		public static int COLOR_RED = Graphics.GetColorOfRGB(255, 30, 30 );
		public static int COLOR_BLUE = Graphics.GetColorOfRGB(30, 30, 255 );
		public static int COLOR_AQUA = Graphics.GetColorOfRGB(30, 255, 255 );
		
		public static void Add( string message, int color ){
			messages_.Add(new ToasMsg(message, color));
		}
		
		public static void Add( string message ){
			
			Add( message, Graphics.GetColorOfRGB(255, 30, 30) );
		}
		
		public static void Draw( Graphics g ){
			
			Font.PushLocalizeSetting(false);

			surface.GameView gameView = surface.GameView.GetInstance();
			FormManagerBase formManager = IApplication.GetCurrentApp().GetFormManager();
			
			long displayTime = 2 * 1000;
			
			for( int i = 0; i < messages_.Count; i++){
				ToasMsg msg = messages_[i];
				long dt = JSystem.CurrentTimeMillis()-msg.Time;
				
				// Removing at i and stepping back one keeps the next message from being skipped.
				if( dt < 0 || dt > displayTime || ( msg.Form != null && formManager.GetTopForm() != msg.Form) ){
					messages_.RemoveAt(i);
					i--;
				}else{
					if( msg.Form == null )
					{
						msg.Form = formManager.GetTopForm();
						messages_[i] = msg;
					}
                                        
					float x = gameView.GetGameWidth()/2;
					// Text rises one pixel per 100 ms from the screen center.
					float y = gameView.GetGameHeight()/2 - dt/100f;
					// The easing step is the time into the last 500 ms, negative before then.
					int   alpha = Graph.Easing( 255, 0, 500, (int)(dt-(displayTime-500)) );
					
					// Red, green and blue are read from bits 16-23, 8-15 and 0-7 of the color.
					int   r = ( msg.Color >> 16 ) & 0xFF;
					int   gg = ( msg.Color >> 8 ) & 0xFF;
					int   b = ( msg.Color >> 0 ) & 0xFF;
					
					g.PushFont( Font.PART_SIZE_SMALL | Font.SIZE_MEDIUM );
					// Three black copies offset by half a pixel form a shadow under the colored
					// text.
					g.SetColor( 0, 0, 0, alpha );
					g.DrawString(msg.Message, x, y+0.5f, Graphics.ANCHOR_CENTER );
					g.DrawString(msg.Message, x+0.5f, y+0.5f, Graphics.ANCHOR_CENTER );
					g.DrawString(msg.Message, x+0.5f, y, Graphics.ANCHOR_CENTER );
					g.SetColor( r,gg,b, alpha );
					g.DrawString(msg.Message, x, y, Graphics.ANCHOR_CENTER );
					g.PopFont();
				}
			}
			Font.PopLocalizeSetting();
		}

		public static void Clear()
		{
			messages_.Clear();
		}
	} 
}
