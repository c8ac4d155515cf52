using UnityEngine;

/// <summary>
/// A seat of the crowd: shows a spectator (spectatorPrefab, given by the SpectatorHandler) or none.
/// orderNb: its place in the order the seats fill; rightRow: it is on the right platform.
/// </summary>
public class SingleSpectator : MonoBehaviour
{
    #region Members
    public int orderNb = 0;

    [HideInInspector]
    public bool rightRow = false;
    [HideInInspector]
    public GameObject spectatorPrefab = null;

    private GameObject m_Spectator = null;
    #endregion

    #region Spectator
    /// <summary>Seats a spectator (with a pop fx when i_Fx); false when the seat was taken.</summary>
    public bool Show(bool i_Fx = true)
    {
        // A seat holds at most one spectator, so a second Show leaves it as it is and returns
        // false. Callers count only true returns.
        if (m_Spectator != null)
        {
            return false;
        }

        m_Spectator = Instantiate(spectatorPrefab, transform.position, transform.rotation);
        // Parented to the seat, so it moves and is destroyed with it.
        m_Spectator.transform.SetParent(transform);
        if (i_Fx)
        {
            Singleton<MinigameFXManager>.Instance.Instantiate(Singleton<MinigameFXManager>.Instance.fx_Spectator_Pop, transform.position);
        }
        return true;
    }

    /// <summary>Sends the spectator away; false when the seat was empty.</summary>
    public bool Hide()
    {
        if (m_Spectator == null)
        {
            return false;
        }

        Destroy(m_Spectator);
        // Cleared so the seat reads as empty and can be shown again.
        m_Spectator = null;
        Singleton<MinigameFXManager>.Instance.Instantiate(Singleton<MinigameFXManager>.Instance.fx_Spectator_DePop, transform.position);
        return true;
    }
    #endregion
}
