/*
 * Runs a caller-supplied connect delegate on a background JThread, shows a spinning "Transmission"
 * indicator while it runs, then hands the outcome to a result delegate or an error dialog. Init
 * creates a fresh ResultData and starts the thread. Run fills that ResultData and sets
 * threadState_. Update reads threadState_ on each frame and acts once on success or failure. The
 * worker thread and the UI thread share only threadState_ and resultData_, so Init must run before
 * the state can leave the none value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.cfg;
using bririlin.unity.system;
using java.lang;
using surface;

namespace system.form
{
	
	public class HttpForm : global::form.MyFormBase, JRunnable
	{
	    /// <summary>
	    /// Used for both delegates: the connect method runs on the worker thread inside Run, and
	    /// the result method runs later on the UI thread inside Update.
	    /// </summary>
	    public delegate void HttpMethod( HttpForm form, ResultData data );
	
		/// <summary>
		/// Key/value bag passed to both delegates, so values stored by the connect method can be
		/// read by the result method, plus the outcome fields Run sets.
		/// </summary>
		public class ResultData:IEnumerable
		{
		    Dictionary<string,object> data_ = new Dictionary<string,object>();
		    
		    public ResultData()
		    {
		        
		    }
		    
		    public System.Exception Exception
		    {
		        get;set;
		    }

		    public string Error
		    {
		        get;set;
		    }

			public bool Succeed
			{
				get;
				set;
			}
			
		    public void Add( string key, object data )
		    {
		        // Indexer assignment, so adding an existing key replaces the earlier value instead
		        // of throwing.
		        this.data_[key] = data;
		    }
		    
		    /// <summary>
		    /// Returns null both for a missing key and for a stored null; use HasKey to tell them
		    /// apart.
		    /// </summary>
		    public object Get( string key )
		    {
		        object ret;
		        if ( this.data_.TryGetValue( key, out ret ) )
		        {
		            return ret;
		        }
		        return null;
		    }
		    
		    public bool HasKey( string key )
		    {
		        return this.data_.ContainsKey( key );
		    }

		    /// <summary>
		    /// Yields the dictionary's KeyValuePair&lt;string,object&gt; entries, typed as object
		    /// through the non-generic interface.
		    /// </summary>
		    IEnumerator IEnumerable.GetEnumerator()
		    {
		        return data_.GetEnumerator();
		    }
		}

		static int THSTATE_RUN = 1;
		static int THSTATE_SUCCESS = 2;
		static int THSTATE_FAILURE = 3;

		Dictionary<string,object> commonData_ = new Dictionary<string,object>();
		HttpMethod connectMethod_;
		HttpMethod resultMethod_;

		public const int FORMID_HTTP = 909;

		/// <summary>
		/// Zero is the field default, so threadState_ means "no work" until Init sets it to
		/// running.
		/// </summary>
		static int THSTATE_NONE = 0;

		int threadState_;
		JThread thread_;
		
		ResultData resultData_;

	    /// <summary>
	    /// Both delegates are optional. ProcessError starts true, so by default a failure shows a
	    /// dialog instead of calling the result method.
	    /// </summary>
	    public HttpForm( HttpMethod connectMethod = null, HttpMethod resultMethod = null ):base( FORMID_HTTP )
	    {   
	        this.connectMethod_ = connectMethod;
			this.resultMethod_ = resultMethod;
			this.ProcessError = true;
	    }

		public override string ToString()
		{
			return "HttpForm";
		}

		/// <summary>
		/// On failure: true pushes a dialog with the error text and skips the result method, while
		/// false calls the result method with Succeed false.
		/// </summary>
		public bool ProcessError
		{
			get;
			set;
		}

		public bool IsCancelable
		{
			get;
			set;
		}

	    public void SetConnectMethod( HttpMethod method )
	    {
	        this.connectMethod_ = method;
	    }
	    
	    public void SetResultMethod( HttpMethod method )
	    {
	        this.resultMethod_ = method;
	    }
	    
	    public override bool Init()
	    {   
	        base.Init();

	        // State is set to running before Start. If it were set afterwards, a fast worker's
	        // success or failure state could be overwritten and Update would wait forever.
	        this.threadState_ = THSTATE_RUN;
	        // A new ResultData on every Init keeps values from an earlier run out of this one.
	        this.resultData_ = new ResultData();
	        this.thread_ = new JThread( this );
	        this.thread_.Start();


	        SetSoftLabel( string.Empty, string.Empty, null, null );

	        return true;
	    }
	    
	    public override void Draw( Graphics g )
	    {
	        base.Draw( g );
	        
	        // 通信中の表示
	        if ( this.threadState_ != THSTATE_NONE )
	        {
	           DrawConnect( g );
	        }
	    }

	    /// <summary>
	    /// Draws at the centre of the game view from global app state only, so it needs no form
	    /// instance. Any exception while drawing is caught and ignored.
	    /// </summary>
	    public static void DrawConnect( Graphics g )
	    {  
	        try
			{
		        g.PushOrigin( 0, 0 );
		        GameView view = GameView.GetInstance();
		        int centerX = view.GetGameWidth() / 2;
		        int centerY = view.GetGameHeight() / 2;
		        int frame = IApplication.GetCurrentApp().GetTotalFrames();
		        ResourceManager res = IApplication.GetCurrentApp().GetResource();
		        
		        g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0, 0 ) );
		        res.DrawSeb( g, centerX, centerY, 1 );
		        // Nested inside the half scale. The rotation argument steps by 30 every two
		        // frames, e.g. frame 7 gives (7/2)*30 = 90.
		        g.PushMatrix( Matrix.RotateTemporary( ( frame / 2 ) * 30, 0, 0 ) );
		        res.DrawSeb( g, centerX, centerY, 2 );
		        g.PopMatrix();
		        g.PopMatrix();
		        g.PushFont( 10 );
		        string msg = "Transmission";
				// Width is measured before the dots are appended, so the text start stays fixed
				// while the dots grow.
				int width = g.StringWidth( msg );
				// Appends 0–3 dots that change every four frames, e.g. frame 13 gives (13/4)%4 = 3
				// dots.
				for ( int i = 0; i < ( frame / 4 ) % 4; i++ )
				{
					msg += ".";
				}
		        g.SetColor( 255, 255, 255 );
		        g.DrawString( msg, centerX - width / 2 - 7, centerY - 42 );
		        g.PopFont();
		        g.PopOrigin();
			}
			catch
			{
			}
	    }

		public override bool Update()
		{
			base.Update();

			// While running, the form just waits; the worker's state change is picked up on a
			// later frame.
			if ( this.threadState_ != THSTATE_NONE )
			{
				if ( this.threadState_ == THSTATE_RUN )
				{
					return true;
				}
				else if ( this.threadState_ == THSTATE_SUCCESS )
				{
		            // State is reset first so this result is handled only once.
		            this.threadState_ = THSTATE_NONE;
					Pop();

					if ( this.resultMethod_ != null )
					{
		            	this.resultMethod_( this, this.resultData_ );
					}

		            return true;
		        
				}
				else if ( this.threadState_ == THSTATE_FAILURE )
				{
		            this.threadState_ = THSTATE_NONE;
		            if ( Config.PRINT )
		            {
		                Log.Info( resultData_.Error );
		            }
		            
		            Pop();
		            
		            // Error is the text Run took from Http.PopErrorText when the connect method
		            // threw.
		            if ( ProcessError )
		            {
						Push( global::form.SubForm.MakeDialog( this.resultData_.Error ) );
		            }
		            else if ( this.resultMethod_ != null )
		            {
		            	this.resultMethod_( this, this.resultData_ );
		            }
		            return true;
				}
			}

			return true;
		}
		
	    public override bool Finish()
	    {
	        base.Finish();
			
	        return true;
	    }

		public override bool CheckMainWindow()
		{
			return false;
		}
		
		/// <summary>
		/// Runs on the worker thread. A null connect method still counts as success. Result fields
		/// are written before threadState_ changes, because Update acts on the state alone.
		/// </summary>
		public void Run()	
		{
	        try
	        {
	            if ( this.connectMethod_ != null )
	            {
	                this.connectMethod_( this, this.resultData_ );
	            }

	            //成功
	            this.resultData_.Succeed = true;
	            this.threadState_ = THSTATE_SUCCESS;
	        }
	        catch ( System.Exception e )
	        {
				Log.Info( string.Empty + e );
	            
				this.resultData_.Error = Http.PopErrorText();
				this.resultData_.Exception = e;
				this.resultData_.Succeed = false;
	            this.threadState_ = THSTATE_FAILURE;
	        }
	        finally
	        {
	            // Clears the thread reference whether the run succeeded or failed.
	            thread_ = null;
	        }		
		}
		
	}


}
