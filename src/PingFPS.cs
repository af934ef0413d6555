/*
 * Shows frames per second and Photon ping in the UI Text on the same object, refreshed every half
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class PingFPS : MonoBehaviour
{
    private const float fpsMeasurePeriod = 0.5f;
    private int m_FpsAccumulator; //帧数采集
    private float m_FpsNextPeriod; //计时器
    private int m_CurrentFps; //输出值
    private const string display = "{0}fps\n{1}ms"; //输出格式
    private Text m_Text;

    //Start is called before the first frame update
    private void Start()
    {
        // Turns itself off unless ShowFPS is set, except in the macOS editor, where it stays on.
        if (!ServerNetworkManager.Instance.ShowFPS && Application.platform != RuntimePlatform.OSXEditor)
        {
            gameObject.SetActive(false);
        }

        m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
        m_Text = GetComponent<Text>();
    }


    private void Update()
    {
        m_FpsAccumulator++;
        if (Time.realtimeSinceStartup > m_FpsNextPeriod)
        {
            // Frames counted in one 0.5 s period are divided by 0.5, so 30 frames give 60 fps.
            m_CurrentFps = (int) (m_FpsAccumulator / fpsMeasurePeriod);
            m_FpsAccumulator = 0;
            // The deadline moves on by one period instead of restarting from the current time, so
            // a late frame doesn't shift the schedule.
            m_FpsNextPeriod += fpsMeasurePeriod;
            m_Text.text = string.Format(display, m_CurrentFps, PhotonNetwork.GetPing());
        }
    }
}
