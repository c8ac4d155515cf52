/*
 * Shows and hides a crowd of SingleSpectator children and keeps a looping crowd sound matched to
 * the crowd's size. Setting InitialNumberOfSpectators runs Initialize, which splits the children
 * into a left and a right list by which side of this object they stand on and sorts each list by
 * orderNb. The first Update then starts AddSpectators with that initial count and no delay. Later
 * changes go through ChangeSpectators, which picks AddSpectators or RemoveSpectators by the sign
 * of the amount. Both walk one shared index space, left list first and then right list, and pop a
 * floating +/- counter over each spectator that changes. m_SpectatorsHandled is false while one of
 * these coroutines runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenneVan;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpectatorHandler : MonoBehaviour
{
    public Vector3 middleDelimitorStart;
    public Vector3 middleDelimitorEnd;

    /// <summary>
    /// Column start offsets used by FeedSpectatorIncrease: value % 6 picks an entry and value / 6
    /// (rounded down) is added to it, e.g. 13 gives entry 1 (8) plus 2, so leftPlatform[10].
    /// </summary>
    public static int[] resultOrderSwap = { 0, 8, 16, 24, 32, 41 };

    [HideInInspector]
    private int initialNumberOfSpectators = 0;

    /// <summary>
    /// Assigning runs Initialize at once, so the spectator children must already exist; the stored
    /// count is only consumed by the first Update.
    /// </summary>
    public int InitialNumberOfSpectators
    {
        set
        {
            initialNumberOfSpectators = value;
            Initialize();
        }
    }

    private int totalSpectators;
    public GameObject spectatorPrefab;
    [NonSerialized]
    public List<SingleSpectator> leftPlatform = new List<SingleSpectator>();
    [NonSerialized]
    public List<SingleSpectator> rightPlatform = new List<SingleSpectator>();
    private int currentSpectators;
    /// <summary>
    /// The setter clamps to 0..mMaxSpectator, but the coroutines write the field directly and do
    /// their own clamping.
    /// </summary>
    public int CurrentSpectators
    {
        get
        {
            return currentSpectators;
        }
        set
        {
            currentSpectators = value;
            if (currentSpectators > mMaxSpectator)
            {
                currentSpectators = mMaxSpectator;
            }
            if (currentSpectators < 0)
            {
                currentSpectators = 0;
            }
        }
    }

    /// <summary>
    /// Rebuilds both lists from scratch, so calling it again does not duplicate entries; it also
    /// resets mMaxSpectator to 100.
    /// </summary>
    private void Initialize()
    {
        mMaxSpectator = 100;
        leftPlatform.Clear();
        rightPlatform.Clear();
        Singleton<PropsManager>.Instance.LoadTrainer();
        SingleSpectator[] comps = GetComponentsInChildren<SingleSpectator>();
        foreach (SingleSpectator spectator in comps)
        {
            // A negative local x puts the spectator on the left list and marks it rightRow =
            // false; x of zero or more goes right.
            if (transform.InverseTransformPoint(spectator.transform.position).x < 0.0)
            {
                spectator.rightRow = false;
                leftPlatform.Add(spectator);
            }
            else
            {
                spectator.rightRow = true;
                rightPlatform.Add(spectator);
            }
            spectator.spectatorPrefab = spectatorPrefab;
            // After sorting, a list index is the spectator's display order, which the index
            // arithmetic in the other methods relies on.
            leftPlatform.Sort(CompareListByNb);
            rightPlatform.Sort(CompareListByNb);
        }
        // Upper bound for AddSpectators; indexes at or past this end its walk early.
        totalSpectators = leftPlatform.Count + rightPlatform.Count;
        // The first batch appears without Show effects; each coroutine that runs to its end
        // switches effects back on.
        m_ShowFx = false;
    }

    private static int CompareListByNb(SingleSpectator i1, SingleSpectator i2)
    {
        return i1.orderNb.CompareTo(i2.orderNb);
    }

    private int m_LastFeededSpectator = 0;
    /// <summary>
    /// Shows the one spectator that matches a running count, 1..50 on the left list and 51 and up
    /// on the right, in a column pattern that differs from AddSpectators' order.
    /// </summary>
    public void FeedSpectatorIncrease(int currentSpectator)
    {
        int currentXindex = currentSpectator % 6;
        int currentYindex = Mathf.FloorToInt(currentSpectator / 6.0f);

        // Any count skipped since the last call is fed first, one by one, so a jump from 3 to 7
        // also shows the slots for 4, 5 and 6 and updates the sound for each.
        for (int i = m_LastFeededSpectator + 1; i < currentSpectator; ++i)
        {
            FeedSpectatorIncrease(i);
        }

        m_LastFeededSpectator = currentSpectator;

        HandleSound(currentSpectator);

        if (currentSpectator <= 50)
        {
            // The guard keeps the computed slot below 50, so each platform list needs at least 50
            // entries.
            if (currentXindex < resultOrderSwap.Length && resultOrderSwap[currentXindex] + currentYindex < 50)
            {
                leftPlatform[resultOrderSwap[currentXindex] + currentYindex].Show();
                // The column formula yields left slots 0..39 and 41..48 but never 40 or 49, so
                // counts 49 and 50 fill those two by hand.
                if (currentSpectator == 49)
                {
                    leftPlatform[40].Show();
                }
                if (currentSpectator == 50)
                {
                    leftPlatform[49].Show();
                }
            }
        }
        else
        {
            // Count 51 maps to right slot 0 and count 100 maps to 49 (entry 1 plus 8, so slot 16),
            // and the right side fills its slots 40 and 49 at 48 and 49.
            currentSpectator = currentSpectator - 51;
            currentXindex = currentSpectator % 6;
            currentYindex = Mathf.FloorToInt(currentSpectator / 6.0f);

            if (currentXindex < resultOrderSwap.Length && resultOrderSwap[currentXindex] + currentYindex < 50)
            {
                rightPlatform[resultOrderSwap[currentXindex] + currentYindex].Show();
                if (currentSpectator == 48)
                {
                    rightPlatform[40].Show();
                }
                if (currentSpectator == 49)
                {
                    rightPlatform[49].Show();
                }
            }
        }
    }

    /// <summary>
    /// Runs only once, on the first frame, so the initial crowd appears instantly rather than one
    /// by one.
    /// </summary>
    void Update()
    {
        if (!m_FirstFrame)
        {
            StartCoroutine(AddSpectators(initialNumberOfSpectators, false));
        }
        m_FirstFrame = true;
    }

    public TextMeshPro floatingText;
    public Material m_MatGreen;
    public Material m_MatRed;
    public bool m_FirstFrame = false;
    public Transform m_TrainerPosition;
    public Transform m_LeftCrowdPosition;
    public Transform m_RightCrowdPosition;
    public GameObject m_PermanentSpectators;
    /// <summary>
    /// Seconds waited after each spectator that actually changes, used only when useDelay is true.
    /// </summary>
    public float delayBetweenSpectatorsPop = 0.25f;
    public bool m_SpectatorsHandled = true;
    public List<GameObject> spectatorVisuals = new List<GameObject>();
    public AnimationCurve m_SpawnCurve;
    public AnimationCurve m_DeSpawnCurve;
    private bool m_ShowFx = true;
    public int mMaxSpectator = 100;
    /// <summary>
    /// Holds the enum name of the crowd loop now playing; while it is empty, the pause, stop and
    /// restart methods do nothing.
    /// </summary>
    private string m_CurrentCrowdSoundID = String.Empty;

    public void ResetMaxSpectator()
    {
            mMaxSpectator = 100;
    }

    /// <summary>
    /// An amount of zero goes to AddSpectators, which walks the visible range without changing the
    /// count.
    /// </summary>
    public void ChangeSpectators(int amount)
    {
        if (amount < 0)
        {
            StartCoroutine(RemoveSpectators(amount));
        }
        else
        {
            StartCoroutine(AddSpectators(amount));
        }
    }

    public void HideAllSpectators()
    {
        foreach (SingleSpectator spectator in leftPlatform)
        {
            spectator.Hide();
        }
        foreach (SingleSpectator spectator in rightPlatform)
        {
            spectator.Hide();
        }
        m_PermanentSpectators.SetActive(false);
    }

    /// <summary>
    /// Hides from the top index down to the new count, e.g. with 50 on the left, going from 60 to
    /// 45 hides right slots 9..0 and then left slots 49..45.
    /// </summary>
    public IEnumerator RemoveSpectators(int amount, bool useDelay = true)
    {
        int i = currentSpectators - 1;
        int removeCount = 0;
        // The new count is floored at 0 but not capped, and the sound tier switches before any
        // spectator has hidden.
        currentSpectators = currentSpectators + amount;
        if (CurrentSpectators < 0)
        {
            currentSpectators = 0;
        }

        HandleSound(currentSpectators);

        m_SpectatorsHandled = false;
        while (i >= currentSpectators)
        {
            List<SingleSpectator> currentList;
            // Indexes past the left list's count belong to the right list, offset by that count.
            if (i >= leftPlatform.Count)
            {
                currentList = rightPlatform;
                // Only a Hide that returns true counts toward the label and waits, so spectators
                // it reports as unchanged are skipped without a pause.
                if (currentList[i - leftPlatform.Count].Hide())
                {
                    removeCount++;
                    floatingText.text = "-" + (removeCount).ToString();
                    floatingText.gameObject.SetActive(true);
                    floatingText.color = Color.red;
                    floatingText.fontMaterial = m_MatRed;
                    // Without delay the label is parked at (0, 0, -1000) instead of over the
                    // spectator.
                    floatingText.transform.position = useDelay ? currentList[i - leftPlatform.Count].transform.position + Vector3.up * 2.0f : Vector3.forward * -1000.0f;
                    // The label is pointed at the world origin and then turned 180° about its own
                    // y axis.
                    floatingText.transform.LookAt(Vector3.zero);
                    floatingText.transform.Rotate(0.0f, 180.0f, 0.0f);
                    yield return new WaitForSeconds(useDelay ? delayBetweenSpectatorsPop : 0);
                }
            }
            else
            {
                currentList = leftPlatform;
                if (currentList[i].Hide())
                {
                    removeCount++;
                    floatingText.text = "-" + (removeCount).ToString();
                    floatingText.gameObject.SetActive(true);
                    floatingText.color = Color.red;
                    floatingText.fontMaterial = m_MatRed;
                    floatingText.transform.position = useDelay ? currentList[i].transform.position + Vector3.up * 2.0f : Vector3.forward * -1000.0f;
                    floatingText.transform.LookAt(Vector3.zero);
                    floatingText.transform.Rotate(0.0f, 180.0f, 0.0f);
                    yield return new WaitForSeconds(useDelay ? delayBetweenSpectatorsPop : 0);
                }
            }
            --i;
        }
        // Parks the label, then waits one second before marking the crowd handled and re-enabling
        // Show effects.
        floatingText.transform.position = Vector3.forward * -1000.0f;
        yield return new WaitForSeconds(1.0f);
        m_SpectatorsHandled = true;
        m_ShowFx = true;
        yield return null;
    }

    /// <summary>
    /// Caps the new count at mMaxSpectator, then calls Show on every index below it from 0 up, so
    /// spectators that are already visible are passed to Show again.
    /// </summary>
    public IEnumerator AddSpectators(int amount, bool useDelay = true)
    {
        int addCount = 0;
        currentSpectators = currentSpectators + amount;
        if (CurrentSpectators > mMaxSpectator)
        {
            currentSpectators = mMaxSpectator;
        }

        HandleSound(currentSpectators);

        m_SpectatorsHandled = false;
        for (int i = 0; i < currentSpectators; i++)
        {
            // When the count goes past the spectators that exist, it is cut down to
            // totalSpectators and the coroutine ends here, without the one-second wait and without
            // turning m_ShowFx back on.
            if (i >= totalSpectators)
            {
                currentSpectators = totalSpectators;
                floatingText.transform.position = Vector3.forward * -1000.0f;
                m_SpectatorsHandled = true;
                yield break;
            }
            List<SingleSpectator> currentList;
            if (i >= leftPlatform.Count)
            {
                currentList = rightPlatform;
                if (currentList[i - leftPlatform.Count].Show(m_ShowFx))
                {
                    addCount++;
                    floatingText.text = "+" + (addCount).ToString();
                    floatingText.gameObject.SetActive(true);
                    floatingText.color = Color.green;
                    floatingText.fontMaterial = m_MatGreen;
                    floatingText.transform.position = useDelay ? currentList[i - leftPlatform.Count].transform.position + Vector3.up * 2.0f : Vector3.forward * -1000.0f;
                    floatingText.transform.LookAt(Vector3.zero);
                    floatingText.transform.Rotate(0.0f, 180.0f, 0.0f);
                    yield return new WaitForSeconds(useDelay ? delayBetweenSpectatorsPop : 0);
                }
            }
            else
            {
                currentList = leftPlatform;
                if (currentList[i].Show(m_ShowFx))
                {
                    addCount++;
                    floatingText.text = "+" + (addCount).ToString();
                    floatingText.gameObject.SetActive(true);
                    floatingText.color = Color.green;
                    floatingText.fontMaterial = m_MatGreen;
                    floatingText.transform.position = useDelay ? currentList[i].transform.position + Vector3.up * 2.0f : Vector3.forward * -1000.0f;
                    floatingText.transform.LookAt(Vector3.zero);
                    floatingText.transform.Rotate(0.0f, 180.0f, 0.0f);
                    yield return new WaitForSeconds(useDelay ? delayBetweenSpectatorsPop : 0);
                }
            }
        }
        floatingText.transform.position = Vector3.forward * -1000.0f;
        yield return new WaitForSeconds(1.0f);
        m_SpectatorsHandled = true;
        m_ShowFx = true;
        yield return null;
    }

    private bool m_ApplicationQuit = false;

    /// <summary>
    /// Under 50 spectators plays the small loop, 50..79 the medium loop and 80 or more the large
    /// loop, e.g. 65 picks medium; a loop is started only when the tier changes, while the other
    /// two are stopped on every call.
    /// </summary>
    private void HandleSound(int spectators)
    {
        if (spectators < 50)
        {
            if (m_CurrentCrowdSoundID != AudioID_Global.sw_cr_small.ToString())
            {
                Singleton<AudioManager>.Instance.Play(AudioID_Global.sw_cr_small);
                m_CurrentCrowdSoundID = AudioID_Global.sw_cr_small.ToString();
            }
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.sw_cr_medium);
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.sw_cr_large);
        }
        else if (spectators < 80)
        {
            if (m_CurrentCrowdSoundID != AudioID_Global.sw_cr_medium.ToString())
            {
                Singleton<AudioManager>.Instance.Play(AudioID_Global.sw_cr_medium);
                m_CurrentCrowdSoundID = AudioID_Global.sw_cr_medium.ToString();
            }
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.sw_cr_small);
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.sw_cr_large);
        }
        else
        {
            if (m_CurrentCrowdSoundID != AudioID_Global.sw_cr_large.ToString())
            {
                Singleton<AudioManager>.Instance.Play(AudioID_Global.sw_cr_large);
                m_CurrentCrowdSoundID = AudioID_Global.sw_cr_large.ToString();
            }
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.sw_cr_medium);
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.sw_cr_small);
        }
    }

    public void StopCheeringSound()
    {
        if (m_CurrentCrowdSoundID != String.Empty)
        {
            // Turns the stored name back into the enum value to address the loop now playing.
            Singleton<AudioManager>.Instance.Stop((AudioID_Global)Enum.Parse(typeof(AudioID_Global), m_CurrentCrowdSoundID));
        }
    }

    public void PauseCheeringSound()
    {
        if (m_CurrentCrowdSoundID != String.Empty)
        {
            Singleton<AudioManager>.Instance.Pause((AudioID_Global)Enum.Parse(typeof(AudioID_Global), m_CurrentCrowdSoundID));
        }
    }

    public void RestartCheeringSound()
    {
        if (m_CurrentCrowdSoundID != String.Empty)
        {
            Singleton<AudioManager>.Instance.Play((AudioID_Global)Enum.Parse(typeof(AudioID_Global), m_CurrentCrowdSoundID));
        }
    }

    /// <summary>
    /// Stops the crowd loop only when this object is destroyed while the application keeps running;
    /// on quit, OnApplicationQuit has already set the flag.
    /// </summary>
    private void OnDestroy()
    {
        if (!m_ApplicationQuit && m_CurrentCrowdSoundID != String.Empty)
        {
            Singleton<AudioManager>.Instance.Stop((AudioID_Global)Enum.Parse(typeof(AudioID_Global), m_CurrentCrowdSoundID));
        }
    }

    private void OnApplicationQuit()
    {
        m_ApplicationQuit = true;
    }
}
