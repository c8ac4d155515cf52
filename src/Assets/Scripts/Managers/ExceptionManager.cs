/*
 * Sets up Unity crash reporting with mUPID, marks the singleton to survive scene loads, then runs
 * the base Awake; TestException always throws a plain Exception.
 */
using System;
using UnityEngine.CrashLog;

public class ExceptionManager : Singleton<ExceptionManager> {
    public string mUPID = "<CRASH_REPORTING_PROJECT_ID>";

    public override void Awake() {
        CrashReporting.Init(this.mUPID, string.Empty, string.Empty);
        m_DontDestroyOnLoad = true;
        base.Awake();
    }

    public void TestCrash() {
        string name = this.GetComponent<FaceCamera>().m_Camera.name;
    }

    public void TestException() {
      throw new Exception("New exception to test!!!");
    }
}
