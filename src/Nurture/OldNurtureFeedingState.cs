/*
 * Feeding state that does all its work on entry: it adds the food energy gain to the current
 * animal, starts the character's feed and shows the fish, then hides the fish on exit. Unlike
 * NurtureFeedingState, it neither follows a pointer nor checks whether the fish was eaten.
 */
using UnityEngine;

namespace Nurture
{
    public class OldNurtureFeedingState : State
    {
        private NurtureSystem m_System;
        private GameObject m_Fish;

        public OldNurtureFeedingState(GameObject i_Owner)
            : base(i_Owner)
        {
            m_System = Owner.GetComponent<NurtureSystem>();
        }


        public override void OnEnter()
        {
            base.OnEnter();
            AnimalType type = m_System.m_Context.m_Character.SeaAnimal.m_AnimalType;

            Singleton<ProgressionManager>.Instance.ModifySeaAnimalEnergy(type, Singleton<GameplayValues>.Instance.m_EnergyGain_DolphinFood);
            m_System.m_Context.m_Character.OnFeedStart();

            InitFish();
        }

        private void InitFish()
        {
            m_Fish = m_System.m_Fish;

            m_Fish.SetActive(true);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();            
        }

        public override void OnExit()
        {
            base.OnExit();

            m_Fish.SetActive(false);
        }
    }
}
