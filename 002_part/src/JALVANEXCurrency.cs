/*
 * Maps the game's currency names to indices and reads and writes the player's balances, which are
 * stored under each currency name in the player data node. SetupCurrencies must run first, because
 * it fills the name-to-index map and sizes the per-currency delegate array that every other member
 * reads. Adding to a balance marks the player data dirty, then passes the new total to the
 * delegates registered for that currency's index. The index overloads check the upper bound and
 * then forward to the name overloads.
 */
using System.Collections.Generic;

public class JALVANEXCurrency : Singleton<JALVANEXCurrency>
{
    ///<summary>
    /// Valid currencies are defined by game.
    ///</summary>
    public static string[] ms_currencies;
    private const string currencyPrefix = "$";
    
    private static Dictionary<string, int> ms_currencyMap = new Dictionary<string, int>();
    /// <summary>
    /// A duplicate name maps to its last index. For example, ["gold","gems","gold"] gives gold→2
    /// and gems→1, so GetNumCurrencyTypes returns 2 while ms_currencies has 3 entries. Running this
    /// again replaces the delegate array, which drops every previously added change delegate.
    /// </summary>
    public static void SetupCurrencies(string[] inCurrencies)
    {
        ms_currencies = inCurrencies;
        for (int i = 0; i < inCurrencies.Length; ++i)
        {
            ms_currencyMap[inCurrencies[i]] = i;
        }
        ms_currencyChanged = new CurrencyChangedDelegate[inCurrencies.Length];
    }
    
    public string GetCurrencyName(int which)
    {
        if (which < ms_currencies.Length)
            return ms_currencies[which];
        
        return "@INVALID";
    }
    
    public void AddCurrency(string currencyName, int amount)
    {
        if(ms_currencyMap.ContainsKey(currencyName))
        {
            int currencyType = ms_currencyMap[currencyName];
            
            KapiNode playerData = JALVANEXPlayer.Instance.PlayerData;

            // The balance is read, summed and written back. For example, 120 plus -20 stores 100
            // and then passes 100 to the change delegates.
            int newAmount = playerData[currencyName].AsInt() + amount;
            playerData[currencyName].SetValue(newAmount);
            JALVANEXPlayer.Instance.SetDirty();
            
            // A slot stays null until a delegate is added for it, so this check skips notification
            // for currencies nobody watches.
            if(ms_currencyChanged[currencyType] != null)
            {
                ms_currencyChanged[currencyType](newAmount);
            }
        }
        else
        {
            UnityEngine.Debug.LogError("INVALID currency type: " + currencyName);
        }
    }
    
    public void AddCurrency(int which, int amount)
    {
        if (which < ms_currencies.Length)
            AddCurrency(ms_currencies[which], amount);
        else
            UnityEngine.Debug.LogError("INVALID currency index: " + which);
    }
    
    public int GetNumCurrencyTypes()
    {
        return ms_currencyMap.Count;
    }
    public delegate void CurrencyChangedDelegate(int newValue);

    /// <summary>
    /// An unknown name logs an error and returns 0, so callers cannot tell it apart from an empty
    /// balance.
    /// </summary>
    public int GetCurrencyAmount(string currencyName)
    {
        if(ms_currencyMap.ContainsKey(currencyName))
        {
            KapiNode playerData = JALVANEXPlayer.Instance.PlayerData;
            
            return playerData[currencyName].AsInt();
        }
        else
        {
            UnityEngine.Debug.LogError("INVALID currency type: " + currencyName);
        }
        return 0;
    }
    
    public int GetCurrencyAmount(int which)
    {
        if (which < ms_currencies.Length)
            return GetCurrencyAmount(ms_currencies[which]);
        else
            UnityEngine.Debug.LogError("INVALID currency index: " + which);
        
        return 0;
    }

    private static CurrencyChangedDelegate[] ms_currencyChanged; 
    public void AddChangeDelegate( int currencyType, CurrencyChangedDelegate del )
    {
        if (currencyType < ms_currencies.Length)
        {
            // Using += on a null slot just stores the delegate, so the array entries need no
            // initialisation beyond SetupCurrencies.
            ms_currencyChanged[currencyType] += del;
        }
        else
        {
            UnityEngine.Debug.LogError("INVALID currency index: " + currencyType);
        }
    }
    
    public void RemoveChangeDelegate( int currencyType, CurrencyChangedDelegate del )
    {
        if (currencyType < ms_currencies.Length)
        {
            ms_currencyChanged[currencyType] -= del;
        }
        else
        {
            UnityEngine.Debug.LogError("INVALID currency index: " + currencyType);
        }
    }
}
