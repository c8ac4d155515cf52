/*
 * Displays one daily reward option as an icon and a count, and moves itself on screen for the
 * popup's animations. ElementMove starts a timed straight-line move that Update runs, and the
 * move-end trigger fires when the time is up. Follow together with SetFollowObj instead pins the
 * element to another transform in LateUpdate. LateUpdate runs after Update, so following wins if
 * both are active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyRewardElement : MonoBehaviour
{
	public Image m_Icon;
	public TextMeshProUGUI m_Count;
	public Transform m_3D;

	[Header("Animator")]
	public Animator m_AnimElement;
	[AnimatorParameter("m_AnimElement")]
	public string m_TriggerOut;
	[AnimatorParameter("m_AnimElement")]
	public string m_TriggerMove;
	[AnimatorParameter("m_AnimElement")]
	public string m_TriggerMoveEnd;

	private Transform m_Transform;

	private bool m_Moving;

	private Vector3 m_CurrentPos;
	private Vector3 m_FinalPos;
	private Vector3 m_StartPos;
	private float m_CurrentTime;
	private float m_TotalTime;

	private bool m_Follow;
	private Transform m_FollowObj;

	private DailyRewardPopup.DailyRewardOption m_Option;

	public Transform FollowObj
	{
		get { return m_FollowObj; }
	}

	public DailyRewardPopup.DailyRewardOption Option
	{
		get { return m_Option; }
	}

	public Vector3 ElementPosition
	{
		get { return m_Transform.position; }
	}

	// -----------------------------------------------------

	private void Awake()
	{
		m_Transform = transform;
	}

	private void Update()
	{
		if( m_Moving )
		{
			m_CurrentTime += Time.deltaTime;
			// The ratio is clamped so the element stops exactly on the final position; with a time
			// of 0 the first frame jumps straight there.
			m_CurrentPos = Vector3.Lerp( m_StartPos , m_FinalPos , Mathf.Clamp01( m_CurrentTime / m_TotalTime ) );
			m_Transform.position = m_CurrentPos;

			if( m_CurrentTime >= m_TotalTime )
			{
				m_Moving = false;
				m_AnimElement.SetTrigger( m_TriggerMoveEnd );
			}
		}
	}

	private void LateUpdate()
	{
		if( m_Follow && m_FollowObj != null )
		{
			m_Transform.position = m_FollowObj.position;
		}
	}


	public void SetOption( DailyRewardPopup.DailyRewardOption option )
	{
		m_Option = option;

		SetVisual();
	}

	private void SetVisual()
	{
		m_Icon.enabled = true;

		// Resource rewards show their type icon and count, and Food gets an x prefix. Any count of
		// 1000 or more is rewritten in thousands with a k suffix, so 2500 shows as 2.5k and the x
		// prefix is dropped.
		if( m_Option.m_Type != ResourceType.None )
		{
			m_Icon.sprite = AssetManager.Instance.GetResourceTypeIcon( m_Option.m_Type );

			if( m_Option.m_Type == ResourceType.Food )
				m_Count.text = "x"+m_Option.m_Count.ToString();
			else
				m_Count.text = m_Option.m_Count.ToString();

			if( m_Option.m_Count >= 1000 )
				m_Count.text = (m_Option.m_Count/1000f).ToString()+"k";
		}
		else if( m_Option.m_RewardType != RewardType.None )
		{
			// Non-resource rewards start with an empty count. Only Props sets an icon and a count;
			// any other reward type keeps the previous sprite.
			m_Count.text = string.Empty;

			switch( m_Option.m_RewardType )
			{
				case RewardType.Props:
				{
					// Props use the icon of the first custom show object, or the generic reward
					// icon when that list is empty, and always show x1.
					if( m_Option.m_RewardData_Props.customShowObject.Count == 0 )
						m_Icon.sprite = AssetManager.Instance.GetRewardTypeIcon( m_Option.m_RewardType );
					else
						m_Icon.sprite = m_Option.m_RewardData_Props.customShowObject[ 0 ].m_RelatedIcon.Load<Sprite>();
					m_Count.text = "x1";
				}
				break;
			}
		}
    }

	public void ElementOut()
	{
		m_AnimElement.SetTrigger( m_TriggerOut );
	}

	public void ElementMove( Vector3 finalPos , float time )
	{
		m_AnimElement.SetTrigger( m_TriggerMove );
		m_FinalPos = finalPos;
		// The move starts from the current position, so a move begun partway through continues
		// from wherever the element is.
		m_StartPos = m_Transform.position;
		m_CurrentTime = 0;
		m_TotalTime = time;
		m_Moving = true;
    }

	public void Follow( bool follow  )
	{
		m_Follow = follow;
    }

	public void SetFollowObj( Transform followObj )
	{
		m_FollowObj = followObj;
    }

}
