/*
 * Plays a multi-track timeline of audio segments driven by its own real-time clock. Awake decodes
 * the hidden serialized arrays into buffers, where each buffer holds an audio event and its clip
 * ranges. It also builds tracks that place those ranges at start times on the timeline, then
 * flattens each track into a PlayingAudioData list. ChangeOverlapAudioEvent then gives copies of
 * an event to entries on different tracks that would otherwise play that same event at the same
 * time. Each frame, Update advances the clock and, per track, starts, seeks or moves past the
 * entry at m_indexPlaying. When the clock reaches m_TotalLenght it either restarts or stops,
 * depending on m_IsPlayLoop.
 */
namespace RenneVan {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AudioTracker : AudioEventBase {
        /// <summary>
        /// Timeline length in seconds, read from m_BufferFloat[1] in Awake; the clock wraps or
        /// stops once it reaches this value.
        /// </summary>
        private float m_TotalLenght;
        private bool m_IsPlayLoop;
        private List<AudioTracker.AudioBuffer> m_ListAudioBuffer = new List<AudioTracker.AudioBuffer>();
        private List<AudioTracker.Track> m_ListTrack = new List<AudioTracker.Track>();
        private AudioTracker.MyTimer m_Timer = new AudioTracker.MyTimer();
        /// <summary>
        /// The four m_Buffer arrays are decoded together in Awake, each with its own running read
        /// index.
        /// </summary>
        [HideInInspector]
        public AudioEvent[] m_BufferAudioEvent;
        [HideInInspector]
        public int[] m_BufferInt;
        [HideInInspector]
        public float[] m_BufferFloat;
        [HideInInspector]
        public string[] m_BufferString;

        private void ResetAllIndexPlaying() {
            foreach (AudioTracker.Track track in this.m_ListTrack)
                track.m_indexPlaying = 0;
        }

        /// <summary>
        /// Resumes a paused clock; otherwise starts from 0 with every track back at its first
        /// entry.
        /// </summary>
        public override void Play(Transform i_Transform = null) {
            if (this.m_Timer.m_IsPause)
                this.m_Timer.UnPause();
            else {
                this.ResetAllIndexPlaying();
                this.m_Timer.m_IsActive = true;
                this.m_Timer.m_Time = 0.0f;
                this.m_Timer.m_LastTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Each track's index is left where it was; the next non-resume Play resets it.
        /// </summary>
        public override void Stop() {
            base.Stop();
            this.m_Timer.m_IsActive = false;
            this.m_Timer.m_Time = 0.0f;
            if (this.m_Timer.m_IsPause)
                this.m_Timer.UnPause();
            foreach (AudioTracker.Track track in this.m_ListTrack)
                if (track.m_ListPlayingAudioData.Count > 0)
                    track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
        }

        /// <summary>
        /// Seeks to i_TimeSec; targets at or past the total length are ignored. A track whose
        /// current entry starts after the target is rewound by scanning from 0 to the first entry
        /// ending at or after the target, or to its last entry. Seeking forward keeps the index,
        /// and Update's end-of-entry handling walks it forward.
        /// </summary>
        public void SetAudioAtTime(float i_TimeSec) {
            if (i_TimeSec >= this.m_TotalLenght)
                return;
            this.m_Timer.Pause();
            foreach (AudioTracker.Track track in this.m_ListTrack) {
                if (track.m_ListPlayingAudioData.Count == 0)
                    continue;
                track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
                if (track.m_ListPlayingAudioData[track.m_indexPlaying].m_TimeTrack > i_TimeSec) {
                    track.m_indexPlaying = 0;
                    while (track.m_indexPlaying < track.m_ListPlayingAudioData.Count - 1 && track.m_ListPlayingAudioData[track.m_indexPlaying].m_EndTimeTrack < i_TimeSec)
                        ++track.m_indexPlaying;
                }
            }
            // UnPause runs before the time is set and restamps m_LastTime, so time spent seeking
            // isn't added. A seek always leaves the clock unpaused, even if it was paused before.
            this.m_Timer.UnPause();
            this.m_Timer.m_Time = i_TimeSec;
        }

        public override void Pause() {
            base.Pause();
            this.isPause = true;
            this.Paused = true;
        }

        /// <summary>
        /// Setting false does nothing; resume through Play. Setting true pauses the clock and
        /// stops, rather than pauses, each current event. After resuming, Update finds them not
        /// playing and restarts each one at its clip time plus the elapsed offset.
        /// </summary>
        public bool isPause {
            get {
                return this.m_Timer.m_IsPause;
            }
            set {
                if (!value)
                    return;
                this.m_Timer.Pause();
                foreach (AudioTracker.Track track in this.m_ListTrack)
                    if (track.m_ListPlayingAudioData.Count > 0)
                        track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
            }
        }

        public override bool IsPlaying() {
            return this.m_Timer.m_IsActive && !this.m_Timer.m_IsPause;
        }

        public override bool IsLooping() {
            return this.m_IsPlayLoop;
        }

        public bool isPlayLoop {
            get {
                return this.m_IsPlayLoop;
            }
            set {
                this.m_IsPlayLoop = value;
            }
        }

        /// <summary>
        /// Seconds elapsed on the timeline, not counting paused time.
        /// </summary>
        public float GetAudioTrackerTime() {
            return this.m_Timer.m_Time;
        }

        /// <summary>
        /// Returns the track's current event only while it is playing and the clock lies inside
        /// that entry's range. It returns null in every other case, including an index past the
        /// last track or a track with no entries.
        /// </summary>
        public AudioEvent GetAudioEventfFromTrack(int i_Index) {
            if (i_Index >= this.m_ListTrack.Count || this.m_ListTrack[i_Index].m_ListPlayingAudioData.Count == 0)
                return null;
            float startTrack = this.m_ListTrack[i_Index].m_ListPlayingAudioData[this.m_ListTrack[i_Index].m_indexPlaying].m_TimeTrack;
            float endTrack = this.m_ListTrack[i_Index].m_ListPlayingAudioData[this.m_ListTrack[i_Index].m_indexPlaying].m_EndTimeTrack;
            AudioEvent audioEvent = this.m_ListTrack[i_Index].m_ListPlayingAudioData[this.m_ListTrack[i_Index].m_indexPlaying].m_AudioEvent;
            if (audioEvent.IsPlaying() && startTrack <= this.m_Timer.m_Time && endTrack >= this.m_Timer.m_Time)
                return audioEvent;
            return null;
        }

        /// <summary>
        /// Searches backwards from just before i_Index for an entry using the same clip and returns
        /// that entry's event. Repeated overlaps on one track can then reuse it instead of each
        /// getting a new copy.
        /// </summary>
        private AudioEvent FindSameAudioEvent(List<AudioTracker.PlayingAudioData> i_ListData, int i_Index) {
            AudioTracker.PlayingAudioData current = i_ListData[i_Index];
            for (int index = i_Index - 1; index >= 0; --index) {
                if (current.m_AudioEvent.m_MySource.clip == i_ListData[index].m_AudioEvent.m_MySource.clip)
                    return i_ListData[index].m_AudioEvent;
            }
            return null;
        }

        /// <summary>
        /// Compares every entry with every entry on each later track. A pair counts when their
        /// ranges share more than an endpoint and both use the very same AudioEvent. For example,
        /// 0–5 and 3–8 overlap, but 0–3 and 3–6 match none of the four tests. The later track's
        /// entry then gets a same-clip event from earlier on its own track, or else a new copy
        /// parented under this tracker.
        /// </summary>
        private void ChangeOverlapAudioEvent() {
            float startA = 0.0f;
            float endA = 0.0f;
            float startB = 0.0f;
            float endB = 0.0f;
            for (int trackA = 0; trackA < this.m_ListTrack.Count; ++trackA) {
                AudioTracker.Track firstTrack = this.m_ListTrack[trackA];
                for (int dataA = 0; dataA < firstTrack.m_ListPlayingAudioData.Count; ++dataA) {
                    AudioTracker.PlayingAudioData firstData = firstTrack.m_ListPlayingAudioData[dataA];
                    startA = firstData.m_TimeTrack;
                    endA = firstData.m_EndTimeTrack;
                    for (int trackB = trackA + 1; trackB < this.m_ListTrack.Count; ++trackB) {
                        AudioTracker.Track secondTrack = this.m_ListTrack[trackB];
                        for (int dataB = 0; dataB < secondTrack.m_ListPlayingAudioData.Count; ++dataB) {
                            AudioTracker.PlayingAudioData secondData = secondTrack.m_ListPlayingAudioData[dataB];
                            startB = secondData.m_TimeTrack;
                            endB = secondData.m_EndTimeTrack;
                            if ((startA <= startB && endA > startB || startA < endB && endA >= endB || startA >= startB && endA <= endB || startA <= startB && endA >= endB) && (firstData.m_AudioEvent.m_MySource.clip == secondData.m_AudioEvent.m_MySource.clip && firstData.m_AudioEvent == secondData.m_AudioEvent)) {
                                AudioEvent sameEvent = this.FindSameAudioEvent(secondTrack.m_ListPlayingAudioData, dataB);
                                if (sameEvent != null) {
                                    secondData.m_AudioEvent = sameEvent;
                                }
                                else {
                                    secondData.m_AudioEvent = UnityEngine.Object.Instantiate<AudioEvent>(firstData.m_AudioEvent);
                                    secondData.m_AudioEvent.gameObject.transform.parent = this.transform;
                                    secondData.m_AudioEvent.m_Clone = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void Awake() {
            base.Awake();
            this.enabled = true;
            // With no int data, or with entry 12 equal to 1, nothing is built and the tracker has
            // no tracks.
            if (this.m_BufferInt == null || this.m_BufferInt[12] == 1)
                return;
            this.m_TotalLenght = this.m_BufferFloat[1];
            int stringIndex = 0;
            int eventIndex = 0;
            // Reading starts at int slot 13 and float slot 7; slots that are stepped over below
            // are passed without being used.
            int intIndex = 13;
            int floatIndex = 7;
            int bufferCount = this.m_BufferInt[6];
            int trackCount = this.m_BufferInt[0];
            for (int i = 0; i < bufferCount; ++i) {
                string pathAudio = this.m_BufferString[stringIndex++];
                ++floatIndex;
                AudioEvent audioEvent = this.m_BufferAudioEvent[eventIndex++];
                // A missing event aborts decoding: the buffers are cleared and no tracks are
                // built.
                if (audioEvent == null) {
                    this.m_ListAudioBuffer.Clear();
                    return;
                }
                this.m_ListAudioBuffer.Add(new AudioTracker.AudioBuffer(pathAudio, audioEvent));
                int bufferIndex = this.m_ListAudioBuffer.Count - 1;
                int segmentCount = this.m_BufferInt[intIndex++];
                ++floatIndex;
                ++intIndex;
                for (int j = 0; j < segmentCount; ++j) {
                    ++stringIndex;
                    float startClip = this.m_BufferFloat[floatIndex++];
                    float endClip = this.m_BufferFloat[floatIndex++];
                    ++intIndex;
                    this.m_ListAudioBuffer[bufferIndex].m_ListSegment.Add(new AudioTracker.Segment(startClip, endClip));
                }
            }
            // Each track entry refers to a buffer and one of its segments by index, so every
            // buffer must be decoded before any track.
            for (int i = 0; i < trackCount; ++i) {
                this.m_ListTrack.Add(new AudioTracker.Track());
                int trackIndex = this.m_ListTrack.Count - 1;
                int segmentCount = this.m_BufferInt[intIndex++];
                ++intIndex;
                ++intIndex;
                for (int j = 0; j < segmentCount; ++j) {
                    int bufferRef = this.m_BufferInt[intIndex++];
                    int segmentRef = this.m_BufferInt[intIndex++];
                    float startTrack = this.m_BufferFloat[floatIndex++];
                    ++floatIndex;
                    bool isLinkRight = this.m_BufferInt[intIndex++] == 1;
                    ++intIndex;
                    this.m_ListTrack[trackIndex].m_ListRefSegment.Add(new AudioTracker.RefSegment(this.m_ListAudioBuffer[bufferRef], this.m_ListAudioBuffer[bufferRef].m_ListSegment[segmentRef], startTrack, isLinkRight));
                }
            }
            foreach (AudioTracker.Track track in this.m_ListTrack) {
                for (int i = 0; i < track.m_ListRefSegment.Count; ++i) {
                    AudioEvent audioEvent = track.m_ListRefSegment[i].m_RefAudioBuffer.m_AudioEvent;
                    float startClip = track.m_ListRefSegment[i].m_RefSegment.m_StartAudioClip;
                    float startTrack = track.m_ListRefSegment[i].m_StartTrack;
                    // The entry lasts as long as its clip range. For example, clip 1.5–4.0 placed
                    // at track time 10 covers 10 to 12.5.
                    float endTrack = startTrack + (track.m_ListRefSegment[i].m_RefSegment.m_EndAudioClip - startClip);
                    int typeLinkRight;
                    // Link type 0 means no link to the next entry. Type 1 means linked to a next
                    // entry using a different event. Type 2 means the next entry uses the same
                    // event, so Update seeks it instead of restarting.
                    if (track.m_ListRefSegment[i].m_IsLinkRight) {
                        if (audioEvent == track.m_ListRefSegment[i + 1].m_RefAudioBuffer.m_AudioEvent)
                            typeLinkRight = 2;
                        else
                            typeLinkRight = 1;
                    }
                    else
                        typeLinkRight = 0;
                    track.m_ListPlayingAudioData.Add(new AudioTracker.PlayingAudioData(audioEvent, startClip, startTrack, endTrack, typeLinkRight));
                }
            }
            // Buffers and references are only needed while building; afterwards playback uses only
            // m_ListPlayingAudioData.
            foreach (AudioTracker.AudioBuffer audioBuffer in this.m_ListAudioBuffer)
                audioBuffer.m_ListSegment.Clear();
            this.m_ListAudioBuffer.Clear();
            foreach (AudioTracker.Track track in this.m_ListTrack)
                track.m_ListRefSegment.Clear();
            this.ChangeOverlapAudioEvent();
        }

        /// <summary>
        /// Time comes from realtimeSinceStartup, so the timeline ignores Time.timeScale. m_LastTime
        /// is restamped every frame so each step adds only the time since the previous frame.
        /// </summary>
        private void Update() {
            if (this.m_Timer.m_IsActive && this.m_Timer.m_IsPause)
                return;
            if (this.m_Timer.m_IsActive) {
                this.m_Timer.m_Time += Time.realtimeSinceStartup - this.m_Timer.m_LastTime;
                this.m_Timer.m_LastTime = Time.realtimeSinceStartup;
                if (this.m_Timer.m_Time >= this.m_TotalLenght) {
                    // When looping, the clock stays active from 0; otherwise it stops. In both
                    // cases current events are stopped and indices reset.
                    this.m_Timer.m_IsActive = this.m_IsPlayLoop;
                    this.m_Timer.m_Time = 0.0f;
                    if (this.m_Timer.m_IsPause)
                        this.m_Timer.UnPause();
                    foreach (AudioTracker.Track track in this.m_ListTrack)
                        if (track.m_ListPlayingAudioData.Count > 0)
                            track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
                    this.ResetAllIndexPlaying();
                }
                else {
                    float offset = 0.0f;
                    foreach (AudioTracker.Track track in this.m_ListTrack) {
                        if (track.m_ListPlayingAudioData.Count > 0) {
                            AudioTracker.PlayingAudioData data = track.m_ListPlayingAudioData[track.m_indexPlaying];
                            // Inside the entry's range, an event that isn't playing is started at
                            // the matching clip point. For example, an entry at track 2.0 with
                            // clip start 5.0, first seen at 2.3, plays from 5.3. This also
                            // restarts events that were stopped by a pause.
                            if (this.m_Timer.m_Time >= data.m_TimeTrack && this.m_Timer.m_Time <= data.m_EndTimeTrack) {
                                if (!data.m_AudioEvent.IsPlaying()) {
                                    offset = UnityEngine.Mathf.Abs(data.m_TimeTrack - this.m_Timer.m_Time);
                                    data.m_AudioEvent.PlayAtTime(null, data.m_TimeClip + offset);
                                }
                            }
                            else if (this.m_Timer.m_Time > data.m_EndTimeTrack) {
                                switch (track.m_ListPlayingAudioData[track.m_indexPlaying].m_TypeLinkRight) {
                                    case 0:
                                        // An unlinked entry stops; the last entry keeps its index,
                                        // so the track stays on it until the timeline ends.
                                        if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count - 1)
                                            ++track.m_indexPlaying;
                                        data.m_AudioEvent.Stop();
                                        break;
                                    // A linked entry with a different event stops the old event
                                    // and starts the next one straight away, offset by how far the
                                    // clock has passed that entry's start.
                                    case 1:
                                        if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count)
                                            ++track.m_indexPlaying;
                                        data.m_AudioEvent.Stop();
                                        data = track.m_ListPlayingAudioData[track.m_indexPlaying];
                                        offset = UnityEngine.Mathf.Abs(data.m_TimeTrack - this.m_Timer.m_Time);
                                        data.m_AudioEvent.PlayAtTime(null, data.m_TimeClip + offset);
                                        break;
                                    // Same event: the event isn't stopped, only moved to the next
                                    // entry's clip point, so playback continues without a restart.
                                    case 2:
                                        if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count)
                                            ++track.m_indexPlaying;
                                        data = track.m_ListPlayingAudioData[track.m_indexPlaying];
                                        offset = UnityEngine.Mathf.Abs(data.m_TimeTrack - this.m_Timer.m_Time);
                                        data.m_AudioEvent.SetTime(data.m_TimeClip + offset);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One audio event and the clip ranges that track entries can refer to; it only exists
        /// during Awake.
        /// </summary>
        private class AudioBuffer {
            public List<AudioTracker.Segment> m_ListSegment;
            public AudioEvent m_AudioEvent;
            public string m_PathAudio;

            public AudioBuffer(string i_PathAudio, AudioEvent i_AudioEvent) {
                this.m_PathAudio = i_PathAudio;
                this.m_AudioEvent = i_AudioEvent;
                this.m_ListSegment = new List<AudioTracker.Segment>();
            }
        }

        /// <summary>
        /// A range of clip time, in seconds, within one buffer's audio.
        /// </summary>
        private class Segment {
            public float m_StartAudioClip;
            public float m_EndAudioClip;

            public Segment(float i_StartAudioClip, float i_EndAudioClip) {
                this.m_StartAudioClip = i_StartAudioClip;
                this.m_EndAudioClip = i_EndAudioClip;
            }
        }

        /// <summary>
        /// m_ListRefSegment is used only while decoding. m_ListPlayingAudioData drives playback,
        /// and m_indexPlaying is the single entry Update watches.
        /// </summary>
        private class Track {
            public List<AudioTracker.RefSegment> m_ListRefSegment;
            public List<AudioTracker.PlayingAudioData> m_ListPlayingAudioData;
            public int m_indexPlaying;

            public Track() {
                this.m_ListPlayingAudioData = new List<AudioTracker.PlayingAudioData>();
                this.m_ListRefSegment = new List<AudioTracker.RefSegment>();
                this.m_indexPlaying = 0;
            }
        }

        /// <summary>
        /// Places one buffer segment on a track at m_StartTrack; m_IsLinkRight marks a link to the
        /// following entry.
        /// </summary>
        private class RefSegment {
            public AudioTracker.AudioBuffer m_RefAudioBuffer;
            public AudioTracker.Segment m_RefSegment;
            public float m_StartTrack;
            public bool m_IsLinkRight;

            public RefSegment(
              AudioTracker.AudioBuffer i_RefAudioBuffer,
              AudioTracker.Segment i_RefSegment,
              float i_StartTrack,
              bool i_IsLinkRight) {
                this.m_RefAudioBuffer = i_RefAudioBuffer;
                this.m_RefSegment = i_RefSegment;
                this.m_StartTrack = i_StartTrack;
                this.m_IsLinkRight = i_IsLinkRight;
            }
        }

        /// <summary>
        /// Flattened playback entry: event, clip start point, start and end on the timeline, and
        /// link type 0, 1 or 2 as set in Awake.
        /// </summary>
        private class PlayingAudioData {
            public AudioEvent m_AudioEvent;
            public float m_TimeClip;
            public float m_TimeTrack;
            public float m_EndTimeTrack;
            public int m_TypeLinkRight;

            public PlayingAudioData(
              AudioEvent i_AudioEvent,
              float i_TimeClip,
              float i_TimeTrack,
              float i_EndTimeTrack,
              int i_TypeLinkRight) {
                this.m_AudioEvent = i_AudioEvent;
                this.m_TimeClip = i_TimeClip;
                this.m_TimeTrack = i_TimeTrack;
                this.m_EndTimeTrack = i_EndTimeTrack;
                this.m_TypeLinkRight = i_TypeLinkRight;
            }
        }

        /// <summary>
        /// m_Time accumulates timeline seconds, and m_LastTime is the realtime stamp of the last
        /// accumulation.
        /// </summary>
        private class MyTimer {
            public float m_Time;
            public float m_LastTime;
            public bool m_IsActive;
            public bool m_IsPause;
            public float m_TimePause;

            public void Pause() {
                this.m_IsPause = true;
            }

            /// <summary>
            /// Restamping m_LastTime on resume keeps the paused interval out of the next Update's
            /// step.
            /// </summary>
            public void UnPause() {
                if (!this.m_IsPause)
                    return;
                this.m_IsPause = false;
                this.m_LastTime = Time.realtimeSinceStartup;
            }
        }
    }
}
