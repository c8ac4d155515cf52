// File : EventButton.cs
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.Events;

public class EventButton : MonoBehaviour
    , IPointerDownHandler
    , IPointerUpHandler
    , IPointerEnterHandler
    , IPointerExitHandler
{
    public enum ButtonState
    {
        Normal = 0,
        Highlighted,
        Pressed,
        Disabled,
    };

    public enum MouseEvent
    {
        Click_Normal = 0,
        Mouse_Hover,
        Mouse_Pressed,
        Click_Disabled,
    };

    public enum SaturationType
    {
        Normal,
        Saturated,
        Desaturated
    };
    public enum ArgumentType
    {
        Void,
        Int,
        Float,
        String,
        Bool,
        Object
    }

   
    #region Button Event


    public delegate void OnPressedDown(PointerEventData eventData);
    public delegate void OnPressedExecute(PointerEventData eventData);
    public delegate void OnPressedUp(PointerEventData eventData);

    [System.Serializable]
    public class ButtonEvent
    {
        public GameObject m_MainObj;
        public Color[] m_Colors;
        public Sprite[] m_Sprites;
        public Material[] m_Materials;
        public SaturationType[] m_Shaders;
        public bool m_ChangeSprite;
        public bool m_ChangeColor;
        public bool m_ChangeMaterial;
        public bool m_ChangeShader;
        public bool m_PunchScale;
        public bool m_OnlyAlpha;
        public Vector3 m_InitialScale = Vector3.zero;
        public float[] m_PunchValues;
        public bool m_UseAnimator;
        public string[] m_Triggers;
        public bool m_OpenInEditor = true;

        public ButtonEvent(GameObject _obj)
        {
            m_MainObj = _obj;
            m_ChangeColor = true;
            Graphic graph = m_MainObj.GetComponent<Graphic>();
            if (graph != null)
            {
                Color temp = graph.color;
                m_Colors = new Color[] { temp, temp, temp, temp };
            }
            Image img = m_MainObj.GetComponent<Image>();
            if (img != null)
            {
                Sprite sp = img.sprite;
                m_Sprites = new Sprite[] { sp, sp, sp, sp };
            }
            TextMeshProUGUI tmp = m_MainObj.GetComponent<TextMeshProUGUI>();
            if (tmp != null)
            {
                Color temp = tmp.color;
                m_Colors = new Color[] { temp, temp, temp, temp };
            }
            m_PunchValues = new float[] { 1, 1, 1, 1 };
        }
    }
    #endregion

    //Event Button
    public static EventButton m_CurrentButton = null;
    public bool m_Disabled = false;
    public TutorialAction m_TutorialAction = TutorialAction.None;
    public Animator m_AnimTap;
    public string m_TriggerTap;
    public static float m_LastClickTime = 0;

    //Array
    [HideInInspector]
    public List<ButtonEvent> m_Events = new List<ButtonEvent>();
    public static Material m_ShaderRegular;
    public static Material m_ShaderSaturated;
    public static Material m_ShaderDesaturated;

    public OnPressedDown m_OnPressedDown;
    public OnPressedDown m_OnPressedExecute;
    public OnPressedDown m_OnPressedUp;

    //Variable
    PointerEventData m_PointerData = null;
    bool m_Pressed;
    bool m_IsPressedDown = false;
    bool m_InButton = false;

    #region Unity Callback
    void Awake()
    {
        m_Pressed = false;
        //Save the original scales
        foreach (ButtonEvent evt in m_Events)
        {
            evt.m_InitialScale = evt.m_MainObj.transform.localScale;
        }
    }

    void Start()
    {
        if (m_Disabled)
        {
            foreach (ButtonEvent evt in m_Events)
            {
                if (!evt.m_UseAnimator)
                    ApplyEvent(evt, ButtonState.Disabled);
            }
        }
    }

    void Update()
    {
        if (m_IsPressedDown && m_OnPressedExecute != null)
        {
            m_OnPressedExecute(m_PointerData);
        }
    }
    #endregion

    #region Pointer Callback
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!m_Disabled && !m_Pressed)
        {
            PlaySoundEvent(MouseEvent.Mouse_Hover);
            //Apply Hovered Event for All MainObject
            foreach (ButtonEvent evt in m_Events)
            {
                ApplyEvent(evt, ButtonState.Highlighted);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_InButton = false;
        if (!m_Disabled)
        {
            //Apply Normal Event
            foreach (ButtonEvent evt in m_Events)
            {
                ApplyEvent(evt, ButtonState.Normal);
            }
        }

        if (m_CurrentButton == this)
            m_CurrentButton = null;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (Singleton<TutorialManager>.Instance.IsCurrentAction(m_TutorialAction))
        {
            if (!m_Disabled && m_CurrentButton == null)
            {
                m_CurrentButton = this;
                m_Pressed = true;
                m_InButton = true;
                PlaySoundEvent(MouseEvent.Mouse_Pressed);
                //Apply Pressed Event
                foreach (ButtonEvent evt in m_Events)
                {
                    ApplyEvent(evt, ButtonState.Pressed);
                }
                m_IsPressedDown = true;
                m_PointerData = eventData;
                if (m_OnPressedDown != null)
                    m_OnPressedDown(eventData);
            }
            else if (m_CurrentButton == null)
            {
                m_CurrentButton = this;
                m_Pressed = true;
                m_InButton = true;
                //Apply Disabled Event
                foreach (ButtonEvent evt in m_Events)
                {
                    ApplyEvent(evt, ButtonState.Disabled);
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Singleton<TutorialManager>.Instance.IsCurrentAction(m_TutorialAction) && m_Pressed)
        {
            m_Pressed = false;
            if (m_CurrentButton == this)
            {
                if (m_InButton)
                {
                    m_InButton = false;
                    if (!m_Disabled && !eventData.dragging)
                    {
                        ApplyClick(eventData);
                    }
                }
                if (!m_Disabled)
                {
                    //Apply Normal Event
                    foreach (ButtonEvent evt in m_Events)
                    {
                        ApplyEvent(evt, ButtonState.Normal);
                    }
                }
                m_CurrentButton = null;
            }
            if (m_OnPressedUp != null)
                m_OnPressedUp(m_PointerData);
            m_PointerData = null;
            m_IsPressedDown = false;

        }
    }
    #endregion

    #region Apply

    public void ApplyClick(PointerEventData eventData)
    {
        if (Singleton<TutorialManager>.Instance.IsCurrentAction(m_TutorialAction))
        {
            if (!m_Disabled)
            {
                if (Time.unscaledTime - m_LastClickTime > 0.1f)
                {
                    if (Singleton<DaltaZo.WindowManager>.Instance.CurrentLoadWindows == 0)
                    {
                        m_LastClickTime = Time.unscaledTime;
                        PlaySoundEvent(MouseEvent.Click_Normal);
                        foreach (EventDelegate oEvent in m_EventsOnClick)
                        {
                            if(oEvent!=null)
                                oEvent.CallEvent();
                        }
                    }
                }
            }
            else
            {
                PlaySoundEvent(MouseEvent.Click_Disabled);
            }
            if (m_AnimTap != null)
                m_AnimTap.SetTrigger(m_TriggerTap);
        }
    }

    public void ApplyEvent(ButtonEvent _evt, ButtonState _state)
    {
        if (_evt != null && _evt.m_MainObj != null)
        {
            if (_evt.m_PunchScale && _evt.m_InitialScale != Vector3.zero)
            {
                _evt.m_MainObj.transform.localScale = _evt.m_InitialScale * _evt.m_PunchValues[(int)_state];
            }
            if (_evt.m_ChangeSprite)
            {
                Image temp = _evt.m_MainObj.GetComponent<Image>();
                if (temp != null)
                    temp.sprite = _evt.m_Sprites[(int)_state];
            }
            if (_evt.m_ChangeMaterial)
            {
                TextMeshProUGUI temp = _evt.m_MainObj.GetComponent<TextMeshProUGUI>();
                temp.fontMaterial = _evt.m_Materials[(int)_state];
            }
            if (_evt.m_ChangeColor)
            {
                if(!_evt.m_OnlyAlpha)
                {
                    //ChangeColor
                    TextMeshProUGUI temp = _evt.m_MainObj.GetComponent<TextMeshProUGUI>();
                    if (temp != null)
                        temp.color = _evt.m_Colors[(int)_state];
                    else
                        _evt.m_MainObj.GetComponent<Graphic>().color = _evt.m_Colors[(int)_state];
                }
                else
                {
                    TextMeshProUGUI temp = _evt.m_MainObj.GetComponent<TextMeshProUGUI>();
                    if (temp == null)
                    {
                        Color tempColor= _evt.m_MainObj.GetComponent<Graphic>().color;
                        tempColor.a = _evt.m_Colors[(int)_state].a;
                        _evt.m_MainObj.GetComponent<Graphic>().color = tempColor;
                    }
                    else
                    {
                        Color tempColor = temp.color;
                        tempColor.a= _evt.m_Colors[(int)_state].a;
                        temp.color = tempColor;
                    }

                }
            }
            if (_evt.m_ChangeShader)
            {
                Image temp = _evt.m_MainObj.GetComponent<Image>();
                if (temp != null)
                {
                    //ChangeShader
                    if (m_ShaderRegular == null)
                        m_ShaderRegular = temp.material;
                    if (m_ShaderSaturated == null)
                    {
                        m_ShaderSaturated = new Material(temp.material);
                        m_ShaderSaturated.SetFloat("_Saturation", 1);
                    }
                    if (m_ShaderDesaturated == null)
                    {
                        m_ShaderDesaturated = new Material(temp.material);
                        m_ShaderDesaturated.SetFloat("_Saturation", 0);
                    }


                    temp.material = new Material(temp.material);
                    switch (_evt.m_Shaders[(int)_state])
                    {
                        case SaturationType.Normal:
                            temp.material = m_ShaderRegular;
                            break;
                        case SaturationType.Saturated:
                            temp.material = m_ShaderSaturated;
                            break;
                        case SaturationType.Desaturated:
                            temp.material = m_ShaderDesaturated;
                            break;
                    }
                }
            }
            if (_evt.m_UseAnimator)
            {
                //Use Animation
                _evt.m_MainObj.GetComponent<Animator>().SetTrigger(_evt.m_Triggers[(int)_state]);
            }
        }
    }
    #endregion

    #region Click EventDelegate

    private void PlaySoundEvent(MouseEvent _event)
    {
        if (!Singleton<TutorialManager>.Instance.IsCurrentAction(m_TutorialAction))
            return;
        foreach (SoundDelegate oClickEvent in m_SoundsOnClick)
        {
            if (oClickEvent.m_MouseEvent == _event && Singleton<RenneVan.AudioManager>.Exists())
                Singleton<RenneVan.AudioManager>.Instance.Play(oClickEvent.m_SoundEvent, null);
        }
    }

    [System.Serializable]
    public class SoundDelegate
    {
        public MouseEvent m_MouseEvent;
        public string m_SoundEvent="ui_clic";
    }

    public List<SoundDelegate> m_SoundsOnClick = new List<SoundDelegate>();

    [System.Serializable]
    public class EventDelegate
    {
        public EventDelegate() { }
        public EventDelegate(GameObject i_GameObject, string i_MethodName) { m_GameObject = i_GameObject; m_MethodName = i_MethodName; }

        public GameObject m_GameObject;
        public string m_MethodName;

        public ArgumentType m_ArgumentType;
        public int m_ArgInt;
        public float m_ArgFloat;
        public bool m_ArgBool;
        public string m_ArgString;
        public UnityEngine.Object m_ArgObject;

        public void SetInt(int i_Value) { m_ArgumentType = ArgumentType.Int; m_ArgInt = i_Value; }
        public void SetFloat(float i_Value) { m_ArgumentType = ArgumentType.Float; m_ArgFloat = i_Value; }
        public void SetBool(bool i_Value) { m_ArgumentType = ArgumentType.Bool; m_ArgBool = i_Value; }
        public void SetString(string i_Value) { m_ArgumentType = ArgumentType.String; m_ArgString = i_Value; }
        public void SetObject(UnityEngine.Object i_Value) { m_ArgumentType = ArgumentType.Object; m_ArgObject = i_Value; }

        public void CallEvent()
        {
            switch (m_ArgumentType)
            {
                case ArgumentType.Int: m_GameObject.SendMessage(m_MethodName, m_ArgInt); break;
                case ArgumentType.Float: m_GameObject.SendMessage(m_MethodName, m_ArgFloat); break;
                case ArgumentType.Bool: m_GameObject.SendMessage(m_MethodName, m_ArgBool); break;
                case ArgumentType.String: m_GameObject.SendMessage(m_MethodName, m_ArgString); break;
                case ArgumentType.Object: m_GameObject.SendMessage(m_MethodName, m_ArgObject); break;
                case ArgumentType.Void: m_GameObject.SendMessage(m_MethodName); break;
            }
        }
    }

    //List Button Event
    public List<EventDelegate> m_EventsOnClick = new List<EventDelegate>();

    public bool disabled
    {
        get
        {
            return m_Disabled;
        }
        set
        {
            m_Disabled = value;
            if (m_Disabled)
            {
                foreach (ButtonEvent evt in m_Events)
                {
                    ApplyEvent(evt, ButtonState.Disabled);
                }
            }
            else
            {
                foreach (ButtonEvent evt in m_Events)
                {
                    ApplyEvent(evt, ButtonState.Normal);
                }
            }
        }
    }
    #endregion
}
