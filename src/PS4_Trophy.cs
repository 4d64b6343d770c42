/*
 * A trophy component that survives scene loads as a single instance. It answers every query with
 * fixed values: IsUnlockTrophy false, IsBusy false, IsSuccess true, error code 0, and a message
 * that the platform is not supported.
 */
using Sony.NP;
using System.Collections.Generic;
using UnityEngine;

public class PS4_Trophy : MonoBehaviour {
    public const int ERROR_CODE_INVALID_ID = -2141907446;
    public const int ERROR_CODE_ALREADY_UNLOCKED = -2141907444;
    public const int ERROR_CODE_TITLE_ID_IN_NOT_MATCHED = -2141913061;
    #region Singleton
    private static PS4_Trophy Inst = null;
    public static PS4_Trophy Instance
    {
        get
        {
            // Awake runs inside AddComponent, so Inst is already set when this returns, and later
            // accesses reuse the same component.
            if (Inst == null) return new GameObject("PS4_Trophy").AddComponent<PS4_Trophy>();
            return Inst;
        }
    }
    void Awake()
    {
        // The first instance to wake becomes Inst and is kept across scene loads. Any later
        // instance destroys its own GameObject before reaching Register.
        if (Inst != null) { DestroyObject(gameObject); return; }
        Inst = this;
        DontDestroyOnLoad(Inst);
        Register();
    }
    #endregion

    #region Method
    public void Register()
    {
    }
    void RegisterTrophyPack()
    {
    }
    void GetUnlockTrophy()
    {
    }
    public void UnlockTrophy(int trophyId)
    {
    }
    public bool IsUnlockTrophy(int torphyId)
    {
        return false;
    }
    public void OnAsyncEvent(NpCallbackEvent callbackEvent)
    {
    }
    public bool IsBusy() { return false; }
    public bool IsSuccess() { return true; }
    public int GetErrorCode() { return 0; }
    public string GetErrorString() { return "This Platform is No Support"; }
    #endregion

    #region State
    private static bool registered = false;
    private static Dictionary<int, bool> unlockDic = new Dictionary<int, bool>();
    #endregion
}
