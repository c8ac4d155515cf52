using UnityEngine;

/// <summary>
/// The coins of the show, which go to the player's gold: completed props (a prop completed before the cooldown of the last
/// one has run out raises the multiplier; m_LockCooldownTimer holds the cooldown between gestures), gestures and the bonus
/// of a wave whose coins were all taken.
/// </summary>
public class ScoreManager : Singleton<ScoreManager>
{
    #region Members
    /// <summary>
    /// Base coins per completed prop, multiplied by m_Multiplier unless the prop opts out.
    /// </summary>
    public int m_PropCoins = 10;
    public int m_MaxMultiplier = 5;
    public float m_Cooldown = 3f;

    [HideInInspector]
    public bool m_LockCooldownTimer = false;

    private int m_Multiplier = 1;
    private float m_CooldownTimer = 0f;
    #endregion

    #region Unity
    public void Start()
    {
        PropsManager l_Manager = Singleton<PropsManager>.Instance;
        l_Manager.OnPropComplete += OnPropComplete;
        l_Manager.OnGestureCompleted += OnGestureCompleted;
        l_Manager.OnAllCoinsCollected += AddCoins;
    }

    public void Update()
    {
        // The timer is frozen while m_LockCooldownTimer is set, so the multiplier survives the
        // lock. It returns to 1 only when the cooldown runs out.
        if (m_CooldownTimer > 0f && !m_LockCooldownTimer)
        {
            m_CooldownTimer -= Time.deltaTime;
            if (m_CooldownTimer <= 0f)
            {
                m_Multiplier = 1;
            }
        }
    }

    public override void OnDestroy()
    {
        if (Singleton<PropsManager>.Exists())
        {
            PropsManager l_Manager = Singleton<PropsManager>.Instance;
            l_Manager.OnPropComplete -= OnPropComplete;
            l_Manager.OnGestureCompleted -= OnGestureCompleted;
            l_Manager.OnAllCoinsCollected -= AddCoins;
        }
        base.OnDestroy();
    }
    #endregion

    #region Score
    public void AddCoins(int i_Coins)
    {
        Singleton<ProfileManager>.Instance.Gold += i_Coins;
    }

    private void OnPropComplete(PropData i_Prop, bool i_DontApplyMultiplier)
    {
        // Opted-out props pay the base coins and neither raise the multiplier nor restart the
        // cooldown.
        if (i_DontApplyMultiplier)
        {
            AddCoins(m_PropCoins);
            return;
        }

        // The multiplier is applied before it is raised. With 10 coins and a cap of 5, props in a
        // streak pay 10, 20, 30, 40, 50, then 50 each.
        AddCoins(m_PropCoins * m_Multiplier);
        m_Multiplier = Mathf.Min(m_Multiplier + 1, m_MaxMultiplier);
        // Each counted prop restarts the full cooldown, so a streak lasts while props come less
        // than m_Cooldown apart.
        m_CooldownTimer = m_Cooldown;
    }

    private void OnGestureCompleted(int i_Coins, string i_Text)
    {
        AddCoins(i_Coins);
    }
    #endregion
}
