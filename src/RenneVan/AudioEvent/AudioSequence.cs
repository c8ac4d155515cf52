/*
 * Plays three lists of audio events in order: every intro item once, then loop items cycling with
 * no end, then the extro items once after Stop is called. PlayAudio starts each item and
 * subscribes SoundEnded to its m_AudioEnded. When that event fires, the handler unsubscribes and
 * HandleSequence advances m_CurrentIndex within the list named by m_CurrentType. m_CurrentType
 * also serves as the playing flag, so IsPlaying stays true until the phase returns to NONE. The
 * sequence reports its own end through SendAudioEnded after the last intro item when no loop
 * exists, after the last extro item, or at once on Stop when there is no extro.
 */
namespace RenneVan {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [RequireComponent(typeof(AudioController))]
    public class AudioSequence : AudioEventBase {
        /// <summary>
        /// Item currently playing or last played; resume, pause, volume and Stop all act on this
        /// one event.
        /// </summary>
        private AudioSequence.SequenceItem m_CurrentSequenceItem;
        private AudioSequence.SequenceType m_CurrentType;
        /// <summary>
        /// Position within the list selected by m_CurrentType; a fresh Play and Stop both reset it
        /// to 0.
        /// </summary>
        private int m_CurrentIndex = 0;
        public List<AudioSequence.SequenceItem> m_SequenceIntro = new List<AudioSequence.SequenceItem>();
        public List<AudioSequence.SequenceItem> m_SequenceLoop = new List<AudioSequence.SequenceItem>();
        public List<AudioSequence.SequenceItem> m_SequenceExtro = new List<AudioSequence.SequenceItem>();

        /// <summary>
        /// Detaching before advancing matters when the same event appears again later in a list.
        /// Without it, PlayAudio's += would stack handlers, and one end would advance the sequence
        /// more than once.
        /// </summary>
        private void SoundEnded(AudioEventBase i_Event) {
            i_Event.m_AudioEnded -= SoundEnded;
            this.HandleSequence();
        }

        protected override void Awake() {
            base.Awake();
            this.m_CurrentSequenceItem = null;
            this.m_CurrentType = AudioSequence.SequenceType.NONE;
            this.m_CurrentIndex = 0;
            this.enabled = false;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            this.m_CurrentSequenceItem = null;
        }

        public override void Play(Transform i_Transform = null) {
            // Resuming after Pause only restarts the current item's event; phase and index are
            // kept.
            if (this.Paused) {
                this.Paused = false;
                if (this.m_CurrentSequenceItem != null)
                    this.m_CurrentSequenceItem.m_AudioEvent.Play();
            }
            else {
                base.Play();
                this.m_CurrentIndex = 0;
                if (i_Transform != null)
                    this.transform.position = i_Transform.position;
                // A fresh Play over a running sequence first detaches and stops the old item, so
                // its end event can't advance the new run.
                if (this.m_CurrentSequenceItem != null) {
                    this.m_CurrentType = AudioSequence.SequenceType.INTRO;
                    this.m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= SoundEnded;
                    this.m_CurrentSequenceItem.m_AudioEvent.Stop();
                }
                // Starts with the first non-empty list, checked in intro, loop, extro order. If
                // all three are empty the phase ends at NONE and IsPlaying reports false.
                if (this.m_SequenceIntro.Count > 0) {
                    this.m_CurrentType = AudioSequence.SequenceType.INTRO;
                    this.PlayAudio(this.m_SequenceIntro[this.m_CurrentIndex]);
                }
                else if (this.m_SequenceLoop.Count > 0) {
                    this.m_CurrentType = AudioSequence.SequenceType.LOOP;
                    this.PlayAudio(this.m_SequenceLoop[this.m_CurrentIndex]);
                }
                else if (this.m_SequenceExtro.Count > 0) {
                    this.m_CurrentType = AudioSequence.SequenceType.EXTRO;
                    this.PlayAudio(this.m_SequenceExtro[this.m_CurrentIndex]);
                }
                else
                    this.m_CurrentType = AudioSequence.SequenceType.NONE;
            }
        }

        /// <summary>
        /// Stop doesn't go silent when extro items exist. It stops the current item, then plays the
        /// extro from index 0 and leaves the phase at EXTRO, so IsPlaying stays true until the last
        /// extro item ends.
        /// </summary>
        public override void Stop() {
            this.m_CurrentIndex = 0;
            this.Paused = false;
            base.Stop();
            if (this.m_CurrentSequenceItem != null) {
                this.m_CurrentType = AudioSequence.SequenceType.NONE;
                this.m_CurrentSequenceItem.m_AudioEvent.Stop();
            }
            if (this.m_SequenceExtro.Count > 0) {
                this.m_CurrentType = AudioSequence.SequenceType.EXTRO;
                // Unlike PlayAudio, this first extro item is played without passing the sequence's
                // transform.
                this.m_CurrentSequenceItem = this.m_SequenceExtro[this.m_CurrentIndex];
                this.m_CurrentSequenceItem.m_AudioEvent.Play();
                this.m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
            }
            else {
                // With no extro, the end is reported immediately and any still-playing item is
                // stopped.
                this.m_CurrentType = AudioSequence.SequenceType.NONE;
                this.SendAudioEnded();
                if (this.m_CurrentSequenceItem != null && this.m_CurrentSequenceItem.m_AudioEvent.IsPlaying())
                    this.m_CurrentSequenceItem.m_AudioEvent.Stop();
            }
        }

        /// <summary>
        /// The phase decides this, not the child event, so a paused sequence still reports true.
        /// </summary>
        public override bool IsPlaying() {
            return this.m_CurrentType != AudioSequence.SequenceType.NONE;
        }

        public override void Pause() {
            base.Pause();
            // This override sets Paused only when a phase is active; Play then treats the next
            // call as a resume instead of a restart.
            if (this.IsPlaying()) {
                this.m_CurrentSequenceItem.m_AudioEvent.Pause();
                this.Paused = true;
            }
        }

        public override void Mute(bool i_Enable) {
            base.Mute(i_Enable);
            // Muting zeroes the current item's volume, but this override sets no volume on unmute.
            if (i_Enable)
                this.SetVolume(0.0f);
        }

        public override void SetVolume(float i_Volume) {
            // Only the current item is affected; before any item has played this does nothing.
            if (this.m_CurrentSequenceItem == null || this.m_CurrentSequenceItem.m_AudioEvent == null)
                return;
            this.m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
        }

        /// <summary>
        /// Makes the item current, plays it at this sequence's transform, and subscribes SoundEnded
        /// so its end drives HandleSequence.
        /// </summary>
        private void PlayAudio(AudioSequence.SequenceItem i_SequenceItem) {
            this.m_CurrentSequenceItem = i_SequenceItem;
            this.m_CurrentSequenceItem.m_AudioEvent.Play(this.transform);
            this.m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
        }

        /// <summary>
        /// Advances one step when an item ends. For example, with intro [A,B] and loop [C,D]: A
        /// ends, index becomes 1 and B plays. B ends, index 2 is at least 2, so the loop starts at
        /// C with index 0. After that it plays D, C, D and so on until Stop.
        /// </summary>
        private void HandleSequence() {
            switch (this.m_CurrentType) {
                // Reached if an item ends after the phase was already cleared: drops the item and
                // disables the component.
                case AudioSequence.SequenceType.NONE:
                    this.m_CurrentSequenceItem = null;
                    this.enabled = false;
                    break;
                case AudioSequence.SequenceType.INTRO:
                    ++this.m_CurrentIndex;
                    if (this.m_CurrentIndex >= this.m_SequenceIntro.Count) {
                        if (this.m_SequenceLoop.Count > 0) {
                            this.m_CurrentIndex = 0;
                            this.PlayAudio(this.m_SequenceLoop[0]);
                            this.m_CurrentType = AudioSequence.SequenceType.LOOP;
                            break;
                        }
                        // The intro has finished with no loop to follow, so the sequence ends here
                        // and no extro is played.
                        this.m_CurrentType = AudioSequence.SequenceType.NONE;
                        this.SendAudioEnded();
                        break;
                    }
                    this.PlayAudio(this.m_SequenceIntro[this.m_CurrentIndex]);
                    break;
                case AudioSequence.SequenceType.LOOP:
                    ++this.m_CurrentIndex;
                    // Wrapping to 0 means the loop phase can only be left through Stop; a one-item
                    // loop replays the same event each time.
                    if (this.m_CurrentIndex >= this.m_SequenceLoop.Count)
                        this.m_CurrentIndex = 0;
                    this.PlayAudio(this.m_SequenceLoop[this.m_CurrentIndex]);
                    break;
                case AudioSequence.SequenceType.EXTRO:
                    ++this.m_CurrentIndex;
                    // After the last extro item the state returns to idle and the end is reported.
                    if (this.m_CurrentIndex >= this.m_SequenceExtro.Count) {
                        this.m_CurrentIndex = 0;
                        this.m_CurrentSequenceItem = null;
                        this.m_CurrentType = AudioSequence.SequenceType.NONE;
                        this.SendAudioEnded();
                        break;
                    }
                    this.PlayAudio(this.m_SequenceExtro[this.m_CurrentIndex]);
                    break;
            }
        }

        [Serializable]
        public class SequenceItem {
            public AudioEventBase m_AudioEvent;
        }

        /// <summary>
        /// NONE means idle; any other value names the list being played.
        /// </summary>
        public enum SequenceType {
            NONE,
            INTRO,
            LOOP,
            EXTRO,
        }
    }
}
