/*
 * Records a GameObject's motion and replays it, forward or in reverse, onto itself or onto an
 * assigned Dummy. Per-frame transform samples go into a list of CustomTransform values, while
 * Animator state uses the Animator's own recorder; CurrentRecordingMode picks one or both. Start
 * subscribes StartRecording, StopRecording, Play and StopPlaybackMode to ReplayMNG callbacks, so
 * the manager drives every instance together. When a new recording starts after a stop, old frames
 * are moved to a pool for reuse, and frames injected through AddFrame become the start of the new
 * list. Playback tells ReplayMNG when it starts and finishes. Forward playback uses
 * ReplayMNG.recordedDeltaTime, and reverse playback steps by a fixed frame time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telvano.Debugging;

public class RecordableObject : MonoBehaviour
{
    /// <summary>
    /// ANIMATOR and BOTH use the Animator recorder, and TRANSFORM and BOTH use the frame list.
    /// Recording in ANIMATOR or BOTH mode needs an Animator, since StartRecording calls it without
    /// a null check.
    /// </summary>
    public enum RecordingMode { TRANSFORM, ANIMATOR, BOTH }
    public RecordingMode CurrentRecordingMode = RecordingMode.BOTH;

    Animator m_animator;

    /// <summary>
    /// m_recording keeps the Record coroutine looping. m_recordingStopped marks a finished take
    /// whose frames get recycled on the next start.
    /// </summary>
    bool m_recording = false;
    bool m_recordingStopped = false;

    /// <summary>
    /// Playback clock: it counts up from 0, or down from the end, and drives both the Animator
    /// playback time and the reverse frame index.
    /// </summary>
    float m_time; 
    public float m_totalTime;
   

    public List<CustomTransform> m_frames;
    List<CustomTransform> m_framesPool;
    /// <summary>
    /// Held here until the next StartRecording after a stop, which places them at the front of
    /// m_frames.
    /// </summary>
    List<CustomTransform> m_additionalFrames; //only added from outside

    /// <summary>
    /// Reset by StartRecording, then raised by each recorded sample and each AddFrame call.
    /// Playback uses it as the frame count.
    /// </summary>
    public int FramesRecorded = 0;

    public int m_index = 0;

    /// <summary>
    /// Set by StopPlaybackMode and checked once per playback iteration.
    /// </summary>
    bool m_stopPlayCoroutine = false;

    Coroutine m_playCoroutine;

    public float TimeMultiplier = 1;

    public bool LOG = false;

    public float StartTime = 0;
    public float EndTime = 0;

    [Tooltip("Si Dummy está asignado, el movimiento se aplicará sobre el Dummy y no sobre el objeto original.")]
    public GameObject Dummy;

    /// <summary>
    /// Holds a position plus either a quaternion in rot or Euler angles in rotX, rotY and rotZ.
    /// Each constructor and setter fills one form and sets the other to zero or identity. Playback
    /// reads only the position and rot.
    /// </summary>
    [System.Serializable]
    public struct CustomTransform
    {
        public float x, y, z;
        public Quaternion rot;
        public float rotY, rotX, rotZ;

        /// <summary>
        /// True only for frames created by AddFrame. Both setters reset it to false.
        /// </summary>
        public bool AddedFrame;

        public CustomTransform(float x, float y, float z, Quaternion rotation)
        {
            this.x = x;
            this.y = y;
            this.z = z;

            this.rot = rotation;
            this.rotY = 0;
            this.rotX = 0;
            this.rotZ = 0;

            this.AddedFrame = false;
        }

        public CustomTransform(float x, float y, float z, float rotY, float rotX=0, float rotZ=0, float dirx=0, float dirz=0, float vel=0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.rotY = rotY;
            this.rotX = rotX;
            this.rotZ = rotZ;

            this.rot = Quaternion.identity;

            this.AddedFrame = false;
        }


        public void SetCustomTransform(float x, float y, float z, float rotY, float rotX = 0, float rotZ = 0, float dirx = 0, float dirz = 0, float vel = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.rotY = rotY;
            this.rotX = rotX;
            this.rotZ = rotZ;

            this.rot = Quaternion.identity;

            this.AddedFrame = false;
        }

        public void SetCustomTransform(float x, float y, float z,  Quaternion rotation)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.rotY = 0;
            this.rotX = 0;
            this.rotZ = 0;

            this.rot = rotation;

            this.AddedFrame = false;
        }

        public override string ToString()
        {
            return "x:" + x + " y:" + y + " z:" + z + " rotY:" + rotY + " rotX:" + rotX + " rotZ:" + rotZ;
        }
    }


    /// <summary>
    /// Reverse playback moves m_time back by this many seconds times TimeMultiplier on each
    /// iteration.
    /// </summary>
    float m_baseFrameDuration = 0.033f;
    Vector3 m_tmpVector = new Vector3();
    /// <summary>
    /// The lists are created here, and ReplayMNG.Instance must already exist when Start runs.
    /// </summary>
    void Start()
    {
        m_frames = new List<CustomTransform>();
        m_framesPool = new List<CustomTransform>();
        m_additionalFrames = new List<CustomTransform>();
        m_animator = GetComponent<Animator>();

        ReplayMNG.Instance.OnStartRecordingAllCallback +=  StartRecording;
        ReplayMNG.Instance.OnStopRecordingAllCallback += StopRecording;
        ReplayMNG.Instance.OnPlayAllCallback += Play;
        ReplayMNG.Instance.OnStopPlaybackCallback += StopPlaybackMode;
    }
    private void OnDestroy()
    {
        ReplayMNG.Instance.OnStartRecordingAllCallback -= StartRecording;
        ReplayMNG.Instance.OnStopRecordingAllCallback -= StopRecording;
        ReplayMNG.Instance.OnPlayAllCallback -= Play;
        ReplayMNG.Instance.OnStopPlaybackCallback -= StopPlaybackMode;
    }

    /// <summary>
    /// Ignored while a recording is in progress. Example: if a stopped take of 100 frames exists
    /// and 3 frames were added, the 100 go to the pool and m_frames restarts with the 3 added
    /// frames. New samples are appended after them.
    /// </summary>
    public void StartRecording(int frameSkip =0)
    {
        if (!m_recording)
        {
            if(m_frames.Count > 0 && m_recordingStopped)
            {
                m_framesPool.AddRange(m_frames);
                m_frames.Clear();
                m_frames.AddRange(m_additionalFrames);
                m_additionalFrames.Clear();
            }
            if (CurrentRecordingMode == RecordingMode.ANIMATOR || CurrentRecordingMode == RecordingMode.BOTH)
            {
                // A frame count of 0 lets the Animator record until StopRecording is called.
                m_animator.StartRecording(0);
            }
            m_recording = true;
            FramesRecorded = 0;
            m_recordingStopped = false;
            StartTime = Time.time;
            StartCoroutine(Record(frameSkip));
        }
    }

    /// <summary>
    /// Runs even if nothing is recording. Clearing m_recording makes Record exit on its next
    /// iteration.
    /// </summary>
    public void StopRecording()
    {
        if (CurrentRecordingMode == RecordingMode.ANIMATOR || CurrentRecordingMode == RecordingMode.BOTH)
        {
            m_animator.StopRecording();
        }
        EndTime = Time.time;
        m_recordingStopped = true;
        m_recording = false;
    }

    /// <summary>
    /// With the default forward = false, playback runs in reverse. A Rigidbody is made kinematic
    /// and its Collider disabled so physics doesn't fight the transforms written during playback; a
    /// Collider is assumed whenever a Rigidbody exists. Root motion is turned off for the same
    /// reason. Any playback already running is stopped and restarted.
    /// </summary>
    public void Play( bool forward = false, float timeMultiplier = 1)
    {
        m_stopPlayCoroutine = false;
        TimeMultiplier = timeMultiplier;

         if(GetComponent<Rigidbody>() != null)
         {
             GetComponent<Rigidbody>().isKinematic = true;
             GetComponent<Collider>().enabled = false;
         }

         if (GetComponent<Animator>() != null)
         {
             GetComponent<Animator>().applyRootMotion = false;
         }


        if (CurrentRecordingMode == RecordingMode.ANIMATOR || CurrentRecordingMode == RecordingMode.BOTH) { 
            m_animator.StartPlayback();
        }

        if (m_playCoroutine != null)
        {
            StopCoroutine(m_playCoroutine);
        }
        m_playCoroutine = StartCoroutine(PlayCoroutine(forward));
    }

    public void AddFrame(Vector3 pos, Vector3 eulerRot)
    {
        CustomTransform ct = new CustomTransform(pos.x, pos.y, pos.z, eulerRot.y, eulerRot.x, eulerRot.z);
        ct.AddedFrame = true;
        m_additionalFrames.Add(ct);
        FramesRecorded++;
    }

    public void AddFrame(Vector3 pos, Quaternion rot)
    {
        CustomTransform ct = new CustomTransform(pos.x, pos.y, pos.z, rot);
        ct.AddedFrame = true;
        m_additionalFrames.Add(ct);
        FramesRecorded++;
    }

    /// <summary>
    /// Samples once every frameSkip unscaled frames. For example, with frameSkip 3 the counter goes
    /// 1, 2, 3 and records on the third frame before resetting to 1; 0 or 1 records every frame.
    /// While timeScale is 0, nothing is sampled and the counter does not advance.
    /// </summary>
    IEnumerator Record(int frameSkip)
    {
        int frameCount = 1;
        while(m_recording)
        {
            if (Time.timeScale > 0)
            {
                if (frameCount >= frameSkip)
                {
                    Vector3 pos = transform.position;
                    Vector3 angles = transform.rotation.eulerAngles;
                    if (m_framesPool.Count > 0)
                    {
                        var ctransform = m_framesPool[0];
                        // CustomTransform is a struct, so Remove matches by value; it removes the
                        // first equal entry, which is index 0.
                        m_framesPool.Remove(ctransform);

                        ctransform.SetCustomTransform(pos.x, pos.y, pos.z, transform.rotation);

                        m_frames.Add(ctransform);
                    }
                    else
                    {
                        var ctransform = new CustomTransform(pos.x, pos.y, pos.z, transform.rotation);
                        m_frames.Add(ctransform);
                    }


                    FramesRecorded++;
                    frameCount = 1;
                }
                else
                {
                    frameCount++;
                }
            }


            yield return 1;
        }
        yield break;
    }

    IEnumerator PlayCoroutine(bool forward)
    {
        bool finished = false;
        ReplayMNG.Instance.OnPlayBackStarted();

        if (Dummy)
        {
            this.GetComponent<Renderer>().enabled = false;
            this.Dummy.gameObject.SetActive(true);
        }

        float elapsedTime = Time.time;
        float deltaTime = 0;
        float frameDuration = m_baseFrameDuration;
    
        // In TRANSFORM mode this span alone sets the reverse starting time. With an Animator it is
        // still the divisor for the reverse index.
        m_totalTime = EndTime - StartTime;

        int i = 0;
        // Reverse playback starts at the end of the take. With an Animator, that end is
        // recorderStartTime + recorderStopTime.
        if (!forward)
        {
            m_time = m_totalTime;
            if (CurrentRecordingMode == RecordingMode.ANIMATOR || CurrentRecordingMode == RecordingMode.BOTH) { 
                if (m_animator)
                {
                    m_time = m_animator.recorderStartTime + m_animator.recorderStopTime;
                }
            }
            i = FramesRecorded;
        }
        else
        {
            m_time = 0;
            if (CurrentRecordingMode == RecordingMode.ANIMATOR || CurrentRecordingMode == RecordingMode.BOTH) { 
                if (m_animator)
                {
                    m_time = m_animator.recorderStartTime;
                }
            }
        }
        // The loop also ends as soon as timeScale is 0, and the final pose and finish notification
        // below still run.
        while ((!m_stopPlayCoroutine && !finished )&& Time.timeScale > 0)
        {


            if (LOG)
            {
                Debugger.Log("REPLAY", "deltaTime:" + deltaTime);
            }
            float t = 0;
            if (forward)
            {
                // Uses the manager's recorded delta for frame i when one exists (i > 0 and within
                // range); otherwise it uses the current frame's delta.
                if (i > 0 && i < ReplayMNG.Instance.recordedDeltaTime.Count)
                {
                    deltaTime = ReplayMNG.Instance.recordedDeltaTime[i];
                }
                else
                {
                    deltaTime = Time.deltaTime;
                }
                m_time += deltaTime;
                if (LOG)
                {
                    Debugger.Log("REPLAY", "m_index:" + m_index);
                }
                m_index = i;
                i++;
            }
            else
            {
                // Maps the time fraction to a frame index. Example: with FramesRecorded 90,
                // m_totalTime 3 and m_time 1.5, t is 0.5 and the index is 45. With TimeMultiplier
                // 2, each iteration steps back 0.066 s.
                i--;

                deltaTime = m_baseFrameDuration * TimeMultiplier;
                m_time -= deltaTime;

                t = m_time / m_totalTime;
                m_index = Mathf.Clamp((int)(FramesRecorded * t), 0,FramesRecorded);

                if (LOG)
                {
                    Debugger.Log("REPLAY", "m_index:" + m_index);
                }
            }

            if (CurrentRecordingMode == RecordingMode.ANIMATOR || CurrentRecordingMode == RecordingMode.BOTH) { 
                if (m_animator && m_animator.recorderStartTime >= 0 && m_animator.recorderStopTime >= 0)
                {
                    // Keeps the playback time inside the recorded window. This only happens once
                    // the recorder's start and stop times are non-negative.
                    m_animator.playbackTime = Mathf.Clamp(m_time, m_animator.recorderStartTime, m_animator.recorderStartTime+ m_animator.recorderStopTime);
                }
            }

            // Setting the flag still lets this iteration apply its frame; the loop exits on the
            // next check.
            if ((forward && m_index >= FramesRecorded - 1) || (!forward && m_index <= 0))
            {
                finished = true;
            }

            if (CurrentRecordingMode == RecordingMode.TRANSFORM || CurrentRecordingMode == RecordingMode.BOTH)
            {
                // Index 0 is skipped here, and frame 0 is applied after the loop instead.
                if (m_index < m_frames.Count && m_index > 0)
                {
                    CustomTransform ctransform = m_frames[m_index];
                    m_tmpVector.x = ctransform.x;
                    m_tmpVector.y = ctransform.y;
                    m_tmpVector.z = ctransform.z;


                    if (Dummy)
                    {
                        Dummy.transform.position = m_tmpVector;
                        Dummy.transform.rotation = ctransform.rot;

                    }
                    else {

                        transform.position = m_tmpVector;
                        transform.rotation = ctransform.rot;
                    }

                }
            }

            elapsedTime = Time.time;


            yield return null;
        }


        // When playback ends, the object itself (not the Dummy) is snapped to the first stored
        // frame, whatever the direction.
        if ((CurrentRecordingMode == RecordingMode.TRANSFORM || CurrentRecordingMode == RecordingMode.BOTH) && m_frames.Count > 0)
        {
            CustomTransform ctransform = m_frames[0];
            Debugger.Log("REPLAY", this.gameObject.name + " index:" + 0 + " - ctransform:" + ctransform.ToString());
            m_tmpVector.x = ctransform.x;
            m_tmpVector.y = ctransform.y;
            m_tmpVector.z = ctransform.z;

            transform.position = m_tmpVector;
            transform.rotation = ctransform.rot;
        }

        // Needs a Renderer on this object whenever Dummy is assigned, both here and when playback
        // starts.
        if (Dummy)
        {
            this.GetComponent<Renderer>().enabled = true;
            this.Dummy.gameObject.SetActive(false);
        }

        ReplayMNG.Instance.OnPlaybackFinished(this.gameObject, forward);
    }

    /// <summary>
    /// Animator playback ends at once. The transform loop ends on its next iteration, then snaps to
    /// the first frame and notifies ReplayMNG.
    /// </summary>
    public void StopPlaybackMode()
    {
        if (m_animator)
        {
            m_animator.StopPlayback();
        }
        m_stopPlayCoroutine = true;
    }
}
