/*
 * Shows the fish at the drag pointer while NurtureSystem is in FEED. NurtureController sets
 * PointerPosition before entry and during drags, and sets IsFishEaten on the drop. The exit step
 * then either feeds the character and hides the fish once eating starts, or plays the disappointed
 * trigger and hides the fish at once.
 */
using UnityEngine;
using System.Collections;

namespace Nurture
{
    public class NurtureFeedingState : State
    {
        private NurtureSystem m_System;
        private GameObject m_Fish;
        private GameObject m_FishFX;
        private Vector3 m_PointerPosition = Vector3.zero;

        private bool m_IsFishEaten;

        public Vector3 PointerPosition
        {
            set { m_PointerPosition = value; }
        }

        public bool IsFishEaten
        {
            set { m_IsFishEaten = value; }
        }

        public NurtureFeedingState(GameObject i_Owner)
            : base(i_Owner)
        {
            m_System = Owner.GetComponent<NurtureSystem>();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            InitFish();
        }

        private void InitFish()
        {
            m_Fish = m_System.m_Fish;

            m_Fish.transform.position = m_PointerPosition;
            m_FishFX = m_System.m_FishFX;

            m_Fish.SetActive(true);

            // The fish effect is shown only while the animal's energy is below 1.
            if (m_System.m_Context.m_Character.SeaAnimal.m_Energy >= 1.0f)
                m_FishFX.SetActive(false);
            else
                m_FishFX.SetActive(true);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            m_Fish.transform.position = m_PointerPosition;        
        }

        public override void OnExit()
        {
            base.OnExit();

            m_System.m_Context.m_Character.m_Animator.SetBool("Eager", false);

            if (m_IsFishEaten)
            {
                ProgressionManager.SeaAnimal animalInfo = m_System.m_Context.m_Character.SeaAnimal;
                AnimalType type = animalInfo.m_AnimalType;

                // Energy is added unless it is exactly 1.0, the same full value InitFish tests.
                if (animalInfo.m_Energy != 1.0f)
                    Singleton<ProgressionManager>.Instance.ModifySeaAnimalEnergy(type, Singleton<GameplayValues>.Instance.m_EnergyGain_DolphinFood);

                if (m_System.m_OnFishEat != null)
                    m_System.m_OnFishEat();

                m_System.m_Context.m_Character.StartFeed();

                // The coroutine runs on NurtureSystem because this plain class cannot start one;
                // meanwhile the fish is moved next to the character.
                m_System.StartCoroutine(DelayDeactivateFish());

                m_Fish.transform.position = m_System.m_Context.m_Character.transform.position + Vector3.up * 0.3f + Vector3.right * 0.5f;
            }
            else
                m_System.m_Context.m_Character.m_Animator.SetTrigger("Disapointed");

            if (!m_IsFishEaten)
                m_Fish.SetActive(false);

            // Resetting both fields stops one feeding's pointer and result from leaking into the
            // next.
            m_PointerPosition = Vector3.zero;
            m_IsFishEaten = false;
        }

        public IEnumerator DelayDeactivateFish()
        {
            // Polls every frame until the character's state machine reaches FEED, then waits 0.3 s
            // before hiding the fish; if the character never enters FEED, the fish stays visible.
            while(m_System.m_Context.m_Character.m_SM.CurrentState != (int)NurtureCharacter.States.FEED)
                yield return null;

            yield return new WaitForSeconds(0.3f);
            m_Fish.SetActive(false);
        }
    }
}
