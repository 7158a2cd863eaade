/*
 * Abstract MonoBehaviour wrapper over the Tapjoy Unity SDK for an offerwall and up to two movie
 * placements, with the last constructed instance kept in instance_. Start subscribes the connect
 * events and connects with the key; on connect success Init loads the locally saved balance and
 * subscribes the placement and currency events, and it creates placements for the names given. The
 * Show methods request content and set offerState_, which the placement handlers then move through
 * Disp, Failed and None. When content is dismissed, the balance is fetched; the amount reported is
 * added to the local balance and spent on the server. Quit unsubscribes everything when the
 * application quits.
 */
using System;
using UnityEngine;
using system.tapjoy;
using system.tapjoy.ui;
using bririlin.unity.system.tapjoy.ui;
using bririlin.unity.util;
using bririlin.unity.ui;

namespace system.tapjoy.ui
{
    public abstract class Tapjoy : MonoBehaviour,ITapjoy
    {
        /// <summary>
        /// Closed and Success share None's value, so an offerState_ of None also compares equal to
        /// Closed and Success.
        /// </summary>
        public enum OfferState
        {
            None,
            Start,
            Failed,
            Disp,
            Closed = None,
            Success = None
        }

        protected static Tapjoy instance_;

		private string key_;
		private string offerwallName_;
		private string movieName_;
		private string freeMovieName_;

		private TapjoyUnity.TJPlacement offerwallPlacement_;
		private TapjoyUnity.TJPlacement moviePlacement_;
		private TapjoyUnity.TJPlacement freeMoviePlacement_;

		private bool contentIsReadyForPlacement_;
		private bool initialize_;
		private bool backupMute_;
		private int balance_;
		private bool movieOnly_;
		private bool log_;
		
		private const String PREFS_KEY = "_Tapjoy";
		private OfferState offerState_;

        /// <summary>
        /// Offerwall-only setup: no movie placements are created and movieOnly_ stays false, so
        /// every dismiss fetches the balance.
        /// </summary>
        protected Tapjoy(string key, string offerwallName, bool log = true)
        {
            instance_ = this;	//staticの初期化より、thisとのほうが確実
            instance_ = this;	//staticの初期化より、thisとのほうが確実

            key_ = key;
            offerwallName_ = offerwallName;
            movieName_ = null;
            freeMovieName_ = null;
            log_ = log;
            movieOnly_ = false;
            Print ("[Tapjoy] Create(" + (offerwallName_ == null ? "null" : offerwallName_) + "," + (movieName_ == null ? "null" : movieName_) + ")"+"    movieOnly_:"+movieOnly_);
        }

        /// <summary>
        /// movieOnly_ is true only when a movie name is given and no offerwall name; then
        /// dismissing content skips the balance fetch.
        /// </summary>
        protected Tapjoy(string key, string offerwallName, string movieName, string freeMovieName = null, bool log = true)
        {
            instance_ = this;	//staticの初期化より、thisとのほうが確実
            instance_ = this;	//staticの初期化より、thisとのほうが確実

            key_ = key;
            offerwallName_ = offerwallName;
            movieName_ = movieName;
            freeMovieName_ = freeMovieName;
            log_ = log;
            if (offerwallName_ == null && movieName_ != null)
            {
                movieOnly_ =true;
            }
            Print("[Tapjoy] Create(" + (offerwallName_ == null ? "null" : offerwallName_) + "," + (movieName_ == null ? "null" : movieName_) + ")" + "    movieOnly_:" + movieOnly_);
        }
		
		/// <summary>
		/// The connect handlers are subscribed before Connect is called, so the connect result
		/// reaches them.
		/// </summary>
		void Start()
        {
			TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
			TapjoyUnity.Tapjoy.OnConnectFailure += HandleOnConnectFailure;
			TapjoyUnity.Tapjoy.Connect(key_);
			Print("[Tapjoy] Connect(" + key_ + ")");
		}
		
		void OnApplicationQuit()
        {
			Quit();
		}

        public static Tapjoy GetInstance()
        {
            return instance_;
        }
		
        /// <summary>
        /// Runs once, from HandleOnConnectSuccess; the placement events and placements exist only
        /// after a successful connect. The saved balance defaults to 0, and placements are created
        /// only for names that are not null.
        /// </summary>
        protected void Init()
        {
			if (initialize_) return;
			
			Print("[Tapjoy] Init");
			initialize_ = true;
			
			balance_ = PlayerPrefs.GetInt(PREFS_KEY, 0);
			Print("[Tapjoy] Init_balance:"+balance_);
			
			TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
			TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
			TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady;
			TapjoyUnity.TJPlacement.OnContentShow += HandlePlacementContentShow;
			TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
			TapjoyUnity.TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
			TapjoyUnity.TJPlacement.OnRewardRequest += HandleOnRewardRequest;
			
			TapjoyUnity.Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
			TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
			TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
			TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
			TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
			TapjoyUnity.Tapjoy.OnVideoStart += HandleVideoStart;
			TapjoyUnity.Tapjoy.OnVideoError += HandleVideoError;
			TapjoyUnity.Tapjoy.OnVideoComplete += HandleVideoComplete;
			
			if (offerwallPlacement_ == null && offerwallName_ != null) offerwallPlacement_ = TapjoyUnity.TJPlacement.CreatePlacement(offerwallName_);
			if (moviePlacement_ == null && movieName_ != null) moviePlacement_ = TapjoyUnity.TJPlacement.CreatePlacement(movieName_);
			if (freeMoviePlacement_ == null && freeMovieName_ != null) freeMoviePlacement_ = TapjoyUnity.TJPlacement.CreatePlacement(freeMovieName_);
		}

        /// <summary>
        /// Removes every handler Start and Init added; returns at once when Init never ran.
        /// </summary>
        protected void Quit()
        {
			if (! initialize_) return;
			
			Print("[Tapjoy] Quit");

			TapjoyUnity.Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
			TapjoyUnity.Tapjoy.OnConnectFailure -= HandleOnConnectFailure;
			
			TapjoyUnity.TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
			TapjoyUnity.TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
			TapjoyUnity.TJPlacement.OnContentReady -= HandlePlacementContentReady;
			TapjoyUnity.TJPlacement.OnContentShow -= HandlePlacementContentShow;
			TapjoyUnity.TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
			TapjoyUnity.TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
			TapjoyUnity.TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
			
			TapjoyUnity.Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
			TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure;
			TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
			TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;
			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
			TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
			TapjoyUnity.Tapjoy.OnVideoStart -= HandleVideoStart;
			TapjoyUnity.Tapjoy.OnVideoError -= HandleVideoError;
			TapjoyUnity.Tapjoy.OnVideoComplete -= HandleVideoComplete;
		}

        /// <summary>
        /// Asks the server for the currency balance through the app's RunOnUiThread; the answer
        /// arrives in HandleGetCurrencyBalanceResponse or its failure handler.
        /// </summary>
        public void CallBalance()
        {
			Print("[Tapjoy] CallBalance");
			IApplication.GetCurrentApp().RunOnUiThread(() => { TapjoyUnity.Tapjoy.GetCurrencyBalance(); },true);
		}

        /// <summary>
        /// Returns true only once the request is sent; the outcome shows later in GetOfferState,
        /// which stays Start until a placement event changes it. Returns false with Failed when not
        /// connected or when the placement was never created, for example before connecting.
        /// </summary>
        public bool ShowMovie()
        {
            Print("[Tapjoy] ShowMovie connect=" + TapjoyUnity.Tapjoy.IsConnected + ", moviePlacement=" + moviePlacement_);
			offerState_=OfferState.Start;
			if (! TapjoyUnity.Tapjoy.IsConnected || moviePlacement_ == null)
            {
				offerState_=OfferState.Failed;
				return false;
			}
			moviePlacement_.RequestContent();
			return true;
		}

        public bool ShowFreeMovie()
        {
            Print("[Tapjoy] ShowFreeMovie connect=" + TapjoyUnity.Tapjoy.IsConnected + ", moviePlacement=" + freeMoviePlacement_);
			offerState_=OfferState.Start;
			if (! TapjoyUnity.Tapjoy.IsConnected || freeMoviePlacement_ == null)
            {
				offerState_=OfferState.Failed;
				return false;
			}
			freeMoviePlacement_.RequestContent();
			return true;
		}

        public bool ShowOffers()
        {
            Print("[Tapjoy] ShowOffers connect=" + TapjoyUnity.Tapjoy.IsConnected + ", offerwallPlacement=" + offerwallPlacement_);
			offerState_=OfferState.Start;
			if (! TapjoyUnity.Tapjoy.IsConnected || offerwallPlacement_ == null) 
            {
				offerState_=OfferState.Failed;
				return false;
			}
			offerwallPlacement_.RequestContent();
			return true;

		}

        public OfferState GetOfferState()
        {
			return offerState_;
		}

        /// <summary>
        /// Local balance, which is persisted in PlayerPrefs and kept apart from the server balance.
        /// </summary>
        public int GetBalance()
        {
			return balance_;
		}

        /// <summary>
        /// Saves at once, so an addition survives a crash right after it.
        /// </summary>
        public void AddBalance(int add)
        {
			balance_ += add;
			Print("[Tapjoy] AddBalance:"+balance_);
			PlayerPrefs.SetInt(PREFS_KEY, balance_);
			PlayerPrefs.Save();
		}

        /// <summary>
        /// Clamps at zero: a balance of 3 minus 5 is stored as 0.
        /// </summary>
        public void SubBalance(int sub)
        {
			balance_ -= sub;
			if (balance_ <= 0)
            {
				balance_ = 0;
			}
			Print("[Tapjoy] SubBalance:"+balance_);
			PlayerPrefs.SetInt(PREFS_KEY, balance_);
			PlayerPrefs.Save();
		}

        protected void Print(string s)
        {
			if (log_) Log.Info(s);
		}
		
		/// <summary>
		/// Only the offerwall and movie names move the state to Disp; a placement named
		/// offerwall_unit is shown at once; the free-movie name matches neither, so its state is
		/// left as ShowFreeMovie set it.
		/// </summary>
		protected virtual void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement)
        {
			if (placement.IsContentAvailable())
            {
				Print("[Tapjoy] Content available for " + placement.GetName());
                if (placement.GetName() == offerwallName_)
                {
					contentIsReadyForPlacement_ = true;
					offerState_=OfferState.Disp;
				}
                else if (placement.GetName() == movieName_)
                {
					contentIsReadyForPlacement_ = true;
					offerState_=OfferState.Disp;
				}
                else if (placement.GetName() == "offerwall_unit")
                {
					placement.ShowContent();
				}
			}
                        else
                        {
				Print("[Tapjoy] No content available for " + placement.GetName());
				offerState_=OfferState.Failed;
			}
		}

		protected virtual void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error)
        {
			Print("[Tapjoy] HandlePlacementRequestFailure");
			Print("[Tapjoy] Request for " + placement.GetName() + " has failed because: " + error);
			offerState_=OfferState.Failed;
		}

		/// <summary>
		/// Shows the content as soon as it is ready, so a successful request leads to display
		/// without the caller doing anything more.
		/// </summary>
		protected virtual void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement)
        {
			Print("[Tapjoy] HandlePlacementContentReady");
			if (placement.IsContentAvailable())
            {
				placement.ShowContent();
			}
                        else
                        {
				Print("[Tapjoy] no content");
			}
		}

		protected virtual void HandlePlacementContentShow (TapjoyUnity.TJPlacement placement)
        {
			Print("[Tapjoy] HandlePlacementContentShow");
		}

		/// <summary>
		/// Resets the state to None, which is also Closed and Success, then fetches the balance to
		/// collect currency earned in the content, unless the setup is movie-only.
		/// </summary>
		protected virtual void HandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
        {
			Print("[Tapjoy] HandlePlacementContentDismiss");
			contentIsReadyForPlacement_ = false;
			offerState_=OfferState.None;
			if (movieOnly_)
            {
				return;
			}
			CallBalance();
		}

		/// <summary>
		/// Marks the request completed with no other action; subclasses can override it to act on
		/// the product.
		/// </summary>
		protected virtual void HandleOnPurchaseRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string productId)
        {
			Print("[Tapjoy] HandleOnPurchaseRequest");
			request.Completed();
		}
		
		protected virtual void HandleOnRewardRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string itemId, int quantity)
        {
			Print("[Tapjoy] HandleOnRewardRequest");
			request.Completed();
		}

		protected virtual void HandleAwardCurrencyResponse(string currencyName, int balance)
        {
			Print("[Tapjoy] HandleAwardCurrencySucceeded: currencyName: " + currencyName + ", balance: " + balance);
		}

		protected virtual void HandleAwardCurrencyResponseFailure(string error)
        {
			Print("[Tapjoy] HandleAwardCurrencyResponseFailure: " + error);
		}

		/// <summary>
		/// Moves the server balance into local storage: with 10 stored locally and 5 reported, the
		/// local balance becomes 15, and SpendCurrency(5) brings the server back to 0, so the next
		/// fetch does not count those 5 again.
		/// </summary>
		protected virtual void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
        {
			Print("[Tapjoy] HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
			AddBalance(balance);
			TapjoyUnity.Tapjoy.SpendCurrency(balance);
		}

		protected virtual void HandleGetCurrencyBalanceResponseFailure(string error)
        {
			Print("[Tapjoy] HandleGetCurrencyBalanceResponseFailure: " + error);
		}

		protected virtual void HandleSpendCurrencyResponse(string currencyName, int balance)
        {
			Print("[Tapjoy] HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
		}

		protected virtual void HandleSpendCurrencyResponseFailure(string error)
        {
			Print("[Tapjoy] HandleSpendCurrencyResponseFailure: " + error);
		}

		/// <summary>
		/// Shows the SDK's default alert for earned currency.
		/// </summary>
		protected virtual void HandleEarnedCurrency(string currencyName, int amount)
        {
			Print("[Tapjoy] HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);
			TapjoyUnity.Tapjoy.ShowDefaultEarnedCurrencyAlert();
		}

		protected virtual void HandleVideoStart()
        {
			Print("[Tapjoy] HandleVideoStarted");
		}

		protected virtual void HandleVideoError(string status)
        {
			Print("[Tapjoy] HandleVideoError, status: " + status);
		}

		protected virtual void HandleVideoComplete()
        {
			Print("[Tapjoy] HandleVideoComplete");
		}

		/// <summary>
		/// Init runs here and not in Start, so the placements are created only after a successful
		/// connect.
		/// </summary>
		protected virtual void HandleOnConnectSuccess()
        {
			Print("[Tapjoy] HandleOnConnectSuccess");
			Init();
		}
		
		protected virtual void HandleOnConnectFailure()
        {
			Print("[Tapjoy] HandleOnConnectFailure");
		}
    }
}
