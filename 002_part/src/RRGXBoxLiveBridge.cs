/*
 * Holds the local player's sign-in state, profile, friends, achievements, leaderboards and store
 * offers, and forwards every request through static delegate fields that a platform layer assigns.
 * A request such as SignIn, GetOffers or BuyOffer does nothing while its delegate is null. Results
 * arrive later through the underscore-prefixed callback methods, which store the data and raise
 * the matching static event. A successful sign-in starts an offer fetch, and sign-out clears
 * cached lists through a handler hooked to OnSignoutSuccess in Awake. During a trial license,
 * achievements are queued locally and score submission is skipped.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class RRGXBoxLiveBridge : AutoCreatedSingleton<RRGXBoxLiveBridge>
{
#region Events 
	public static event Action OnReceiveProfile = null;
	public static event Action OnReceiveFriends = null;
	public static event Action OnReceiveAchievements = null;
	public static event Action OnReceiveLeaderboards = null;
	public static event Action OnReceiveOffers = null;
	public static event Action<string> OnBuyOfferComplete = null;
#endregion

#region Statuses 
	/// <summary>
	/// Starts as Offline, the enum default. SignIn sets it to SigningIn, and the sign-in, error and
	/// sign-out callbacks change it after that.
	/// </summary>
	public eSigninState Status { get; private set; }
#endregion

#region Delegates
	
	public delegate string WriteFileDictionaryDel(string fn, object inDictObj, Action<int> onComplete);
	public delegate void ReadFileDictionaryDel(string fn, bool bGlobal, Action<object> onComplete);
	
	public delegate void GotLeaderboardsDelegate( LeaderBoardRow[] rows, LeaderBoardRow playerRow );
#endregion

#region Delegate Holders
	public WriteFileDictionaryDel _WriteFileDictionary;
	public ReadFileDictionaryDel _ReadFileDictionary;
	
	/// <summary>
	/// With no reader delegate assigned, nothing happens and onComplete is never called.
	/// </summary>
	public void CloudReadFileDictionary(string fn, bool bGlobal, Action<object> onComplete)
	{
		if( _ReadFileDictionary != null )
		{
			_ReadFileDictionary( fn, bGlobal, onComplete );
		}
	}
	
	/// <summary>
	/// Returns the writer delegate's result, or returns null without calling onComplete when no
	/// writer is assigned.
	/// </summary>
	public string CloudWriteFileDictionary(string fn, object inDictObj, Action<int> onComplete)
	{
		if( _WriteFileDictionary != null )
		{
			return _WriteFileDictionary( fn, inDictObj, onComplete );
		}
		return null;
	}
#endregion

#region Properties
	///<description>
	/// Gamertag of local player.
	///</description>
	public string GamerTag { get; private set; }
	
	///<description>
	/// Hashed XUID of local player
	///</description>
	public string HashedXUID { get; private set; }

	///<summary>
	/// Whether local player is signed-in or not.
	///</summary>
	public bool IsSignedIn { get { return Status == eSigninState.SignedIn; } }
	
	///<summary>
	/// Profile of local player.  
	///</summary>
	public UserProfile Profile { get; private set; }
	
	private List<Achievement> m_achievements = null;
	/// <summary>
	/// Each read copies the list into a new array, so callers can change the result without
	/// touching the cache. Null means the data has not arrived or was cleared by sign-out.
	/// </summary>
	public Achievement[] Achievements
	{
		get
		{
			if(m_achievements != null)
			{
				return m_achievements.ToArray();
			}
			return null;
		}
	}
	
	private List<UserProfile> m_friends = null;
	public UserProfile[] Friends
	{
		get
		{
			if(m_friends != null)
			{
				return m_friends.ToArray();
			}
			return null;
		}
	}
	
	/// <summary>
	/// Unlike offers, friends and achievements, the leaderboard list is kept on sign-out.
	/// </summary>
	private List<LeaderboardInfo> m_leaderboards = null;
	public LeaderboardInfo[] Leaderboards
	{
		get
		{
			return m_leaderboards == null ? null : m_leaderboards.ToArray();
		}
	}
	
	private List<Offer> m_offers = null;
	public Offer[] Offers
	{
		get
		{
			return m_offers == null ? null : m_offers.ToArray();
		}
	}

#endregion

#region Definitions

	public enum MarketItemType : int
	{
		AvatarItem,
		Game,
		Consumable,
		NonConsumable
	}
	
    public enum eSigninState
    {
        Offline,
        SigningIn,
        SignedIn,
		Error,
    }

#endregion

#region Static Members
	public static LocalizedString m_noSignInLeaderboardText = new LocalizedString("Sign into Xbox in order to see Leaderboards.");
	public static LocalizedString m_noSignInAchievementText = new LocalizedString("Sign into Xbox in order to see Achievements.");
	public static LocalizedString m_noInternetText = new LocalizedString("You are offline right now.");
	
	//called when signin completes
	public static JALVANEXMetroBridge.MetroFunc2StringArg OnSigninSuccess = null;
	public static JALVANEXMetroBridge.MetroFuncStringArg OnSigninFail = null;

	public static JALVANEXMetroBridge.MetroFuncNoArg OnSignoutSuccess = null;
    public static JALVANEXMetroBridge.MetroFuncStringArg OnSignoutFail = null;
    
	public static JALVANEXMetroBridge.MetroFunc2ObjArgReturnObj MergeFileDictionaries = null;
#endregion

#region Leaderboards

	/// <summary>
	/// Invalid is -1, so the following members count up from 0.
	/// </summary>
	public enum LeaderboardAggregation
	{
		Invalid = -1,
		Add,
		Replace,
		Min,
		Max,
	}
	
	public class UserProfile
	{
		///<summary>
		/// Whether or not local player has an Avatar
		///</summary>
		public bool HasAvatar;
		///<summary>
		/// Url of cached avatar image
		///</summary>
		/// 
		public string AvatarImageUrl;
		///<summary>
		/// What user has set his bio to in XBL Dashboard
		///</summary>
		public string Bio;
		///<summary>
		/// Url to user's gamer pic
		///</summary>
		public string GamerPictureUrl;
		///<summary>
		/// How much gamerscore user has
		///</summary>
		public int Gamerscore;
		///<summary>
		/// user's gamertag
		///</summary>
		public string Gamertag;
		///<summary>
		/// user's location
		///</summary>
		public string Location;
		///<summary>
		/// user's motto
		///</summary>
		public string Motto;
		///<summary>
		/// Name of user
		///</summary>
		public string Name;
		///<summary>
		/// user's reputation
		///</summary>
		public double Reputation;
		///<summary>
		/// url to user's small gamer pic
		///</summary>
		public string SmallGamerPictureUrl;

		/// <summary>
		/// For example, gamertag A, bio B, motto M and name N give "A : B|M|N"; null fields come
		/// out empty.
		/// </summary>
		public override string ToString()
		{
			return Gamertag + " : " + Bio + "|" + Motto + "|" + Name;
		}
	};
		
	public class LeaderboardInfo
	{
		public uint id;
		public string name;
		public string ratingColumnName;
	}

	public class LeaderBoardRow 
	{
		public uint rank;       /*! Position in the leaderboard */
		public string gamerTag;  /*! The gamertag of the leaderboard row */
		public string[] scoresData; /*! The columns data as a variant */
	};

	/// <summary>
	/// While this is null, GetLeaderboard does nothing and the given callback is never invoked.
	/// </summary>
	public static MetroFuncGetLeaderboard _GetLeaderboard = null;
	public delegate void MetroFuncGetLeaderboard( uint leaderboardID, uint skipItems, uint numItems, GotLeaderboardsDelegate del);

	public static MetroFuncSubmitScore _SubmitScore = null;
	public delegate void MetroFuncSubmitScore( uint leaderboardID, LeaderboardAggregation agg, long score, JALVANEXMetroBridge.MetroFuncNoArg OnComplete );
#endregion

#region Achievements
	public class Achievement
	{
		///<summary>
		/// Name of the achievement
		///</summary>
		public string name;
		///<summary>
		/// Description of the achievement
		///</summary>
		public string description;
		///<summary>
		/// Locked description of achievement
		///</summary>
		public string lockedDesc;
		///<summary>
		/// Url of image
		///</summary>
		public string pictureUrl;
		///<summary>
		/// How much the achievement is worth in terms of gamerscore
		///</summary>
		public int gamerscore;
		///<summary>
		/// Achievement ID
		///</summary>
		public uint id;
		///<summary>
		/// Whether the local user has earned the achievement
		///</summary>
		public bool bEarned;
		///<summary>
		/// Whether the achievement is a secret one.
		///</summary>
		public bool bSecret;

		public override string ToString()
		{
			// For example, id 7 worth 20, unearned and with locked text L, gives "7,20 locked, :
			// L". Secret achievements show "?" whether earned or not.
			string str = id.ToString() + "," + gamerscore + (bEarned ? " earned" : " locked") + ", : ";
			if( bSecret )
			{
				str += "?";
			}
			else if( !bEarned && lockedDesc!=null && lockedDesc.Length>0 )
			{
				str += lockedDesc;
			}
			else
			{
				str += description;
			}
			return str;
		}
	};

	/// <summary>
	/// UnlockAchievement fills this list during a trial. This class never removes entries, and the
	/// same achievement can be added more than once.
	/// </summary>
	public List<Achievement> m_pendingTrialAchievements = new List<Achievement>();

	public static JALVANEXMetroBridge.MetroFuncUIntArg _UnlockAchievement = null;
#endregion
	
#region Offers
	public class Offer
	{
		public uint category;
		public string displayPrice;
		public string offerId;
		public string offerName;
		public string sellText;
		public MarketItemType offerType;
		public uint numPurchased;
	}
#endregion
	
#region Signin/Out
	public static JALVANEXMetroBridge.MetroFuncNoArg _LiveSignin = null;
#endregion

	public static JALVANEXMetroBridge.MetroFuncNoArg _LiveSignout = null;
	
	public static JALVANEXMetroBridge.MetroFuncNoArg _GetFriends = null;

	/// <summary>
	/// Hooking the static sign-out delegate lets a successful sign-out clear this instance's cached
	/// data.
	/// </summary>
	protected void Awake()
	{
		OnSignoutSuccess += OnSignedOut;
	}
	
	/// <summary>
	/// Status becomes SigningIn only when a sign-in delegate exists; otherwise the call changes
	/// nothing.
	/// </summary>
	public void SignIn()
	{
		if( _LiveSignin != null )
		{
			Status = eSigninState.SigningIn;
			_LiveSignin();
		}
	}
	
	/// <summary>
	/// Status is left alone here and becomes Offline only when OnSignoutSuccess fires.
	/// </summary>
	public void SignOut()
	{
		if( _LiveSignout != null )
		{
			_LiveSignout();
		}
	}

	/// <summary>
	/// Calls made while signed out are dropped. In a trial, the id is matched against the received
	/// achievement list, so an unknown id, or a list not yet received, queues nothing.
	/// </summary>
	public void UnlockAchievement(uint achievementID)
	{
		if( IsSignedIn )
		{
			if( AutoCreatedSingleton<JALVANEXMetroBridge>.Instance.LicenseState == JALVANEXMetroBridge.eLicenseState.Trial )
			{
				//append the achievement to the pending list
				if( m_achievements != null )
				{
					foreach( Achievement a in m_achievements )
					{
						if(a.id == achievementID)
						{
							m_pendingTrialAchievements.Add(a);
							break;
						}
					}
				}
			}
			else
			{
				if( _UnlockAchievement != null )
				{
					_UnlockAchievement(achievementID);
				}
			}
		}
	}

	
	public void GetLeaderboard(uint lbid, uint skipItems, uint numItems, GotLeaderboardsDelegate del)
	{
		if( _GetLeaderboard != null )
		{
			_GetLeaderboard( lbid, skipItems, numItems, del );
		}
	}
	
	/// <summary>
	/// During a trial, OnComplete is called at once so callers carry on as if the score was sent.
	/// Otherwise OnComplete is left to the delegate and is never called if none is assigned.
	/// </summary>
	public void SubmitScore( uint lbid, LeaderboardAggregation agg, long score, JALVANEXMetroBridge.MetroFuncNoArg OnComplete )
	{
		if( AutoCreatedSingleton<JALVANEXMetroBridge>.Instance.LicenseState == JALVANEXMetroBridge.eLicenseState.Trial )
		{
			// No score submission allowed during trial (even if they're offline)
			if( OnComplete != null )
			{
				OnComplete();
			}
			return;
		}
		
		if( _SubmitScore != null )
		{
			_SubmitScore( lbid, agg, score, OnComplete );
		}
	}
#region Signin/Out Callbacks
	/// <summary>
	/// A null hashedXUID still stores the gamertag, but sets Status to Offline and skips the offer
	/// fetch; HashedXUID keeps its previous value.
	/// </summary>
	public void _OnSignedIn( string gamerTag, string hashedXUID )
	{
		GamerTag = gamerTag;
		if( hashedXUID == null )
		{
			Status = eSigninState.Offline;
		}
		else
		{
			HashedXUID = hashedXUID;
			Status = eSigninState.SignedIn;
			
			// The offer list comes back through _ReceiveOffers, which is what makes Offers and
			// FindOffer return data.
			GetOffers();
		}
	}
	
	/// <summary>
	/// Profile, HashedXUID and the leaderboard list are left as they were.
	/// </summary>
	private void OnSignedOut()
	{
		Status = eSigninState.Offline;
		GamerTag = string.Empty;
		m_offers = null;
		m_friends = null;
		m_achievements = null;
	}
#endregion

#region Store
	public static JALVANEXMetroBridge.MetroFuncNoArg _LaunchGamesApp = null;
	public static void LaunchGamesApp()
	{
		if( _LaunchGamesApp != null )
		{
			_LaunchGamesApp();
		}
	}
	
	public static JALVANEXMetroBridge.MetroFuncNoArg _GetOffers = null;
	public static void GetOffers()
	{
		if( _GetOffers != null )
		{
			_GetOffers();
		}
	}
	
	public static JALVANEXMetroBridge.MetroFuncStringArg _BuyOffer = null;
	public void BuyOffer(string offerId)
	{
		if( _BuyOffer != null )
		{
			_BuyOffer(offerId);
		}
	}
#endregion

	/// <summary>
	/// Does a linear, case-sensitive match on offerId. Returns null when offers have not arrived,
	/// were cleared by sign-out, or none matches.
	/// </summary>
	public Offer FindOffer(string offerId)
	{
		if(m_offers != null)
		{
			foreach( Offer offer in m_offers )
			{
				if(offer.offerId == offerId)
				{
					return offer;
				}
			}
		}
		return null;
	}

#region Bridge Functions
	public void _OnLiveSigninError( string err )
	{
		// Sets Status before notifying, so handlers already see Error.
		Status = eSigninState.Error;
		if( OnSigninFail != null )
		{
			OnSigninFail(err);
		}
	}
	
	/// <summary>
	/// Each receive callback stores the reference it is given, replacing the old data, before
	/// raising its event, so handlers read the new values through the properties.
	/// </summary>
	public void _ReceiveProfile( UserProfile p )
	{
		Profile = p;
		if( OnReceiveProfile != null )
			OnReceiveProfile();
	}
	
	public void _ReceiveAchievements( List<Achievement> achievements )
	{
		m_achievements = achievements;
		if( OnReceiveAchievements != null )
			OnReceiveAchievements();
	}
	
	public void _ReceiveFriends( List<UserProfile> friends )
	{
		m_friends = friends;
		if( OnReceiveFriends != null )
			OnReceiveFriends();
	}	
	
	public void _ReceiveLeaderboards( List<LeaderboardInfo> lbs )
	{
		m_leaderboards = lbs;
		if( OnReceiveLeaderboards != null )
			OnReceiveLeaderboards();
	}

	public void _ReceiveOffers( List<Offer> offers )
	{
		m_offers = offers;
		if( OnReceiveOffers != null )
			OnReceiveOffers();
	}
	
	/// <summary>
	/// The error text is passed through as given. Offers are not refetched here, so numPurchased
	/// changes only when _ReceiveOffers supplies a new list.
	/// </summary>
	public void _OnBuyOfferComplete( string err )
	{
		if(OnBuyOfferComplete != null)
		{
			OnBuyOfferComplete(err);
		}
	}
#endregion
}
