/*
 * Shows a turn countdown as minutes and seconds. SecondTime holds the seconds left: StartTimer
 * sets it from milliseconds, UpdateTimer syncs it from server strings, and Update counts it down
 * each frame unless the timer is paused. For admins, every state change also switches
 * GameManager's pause button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Timer : MonoBehaviour
{
    public Text playerTurn, timer, Day;
    public Image dayContainer;
    public Image roundIndicator;
    public bool isStop = true;
    public bool isPause = false;
    /// <summary>
    /// Seconds left on the clock; any value at or below 0 displays as 0:00.
    /// </summary>
    float SecondTime;
    /// <summary>
    /// The last combined pair of server strings, so that an identical repeat update doesn't reset
    /// the local countdown.
    /// </summary>
    string preData = "";
    float lastTimeLeft;

    public void StartTimer(float duration)
    {
        isPause = false;
        isStop = false;
        if(GameManager.current.IsAdmin){
            GameManager.current.SwitchPauseBtn(isPause);
        }
        // duration is in milliseconds, so 90000 becomes 90 seconds.
        SecondTime = (duration / 1000);
    }

    public void UpdateTimer(string timerExpired_str, string timerLeft_str)
    {
        var timerData = timerExpired_str + timerLeft_str;
        // A timerLeft of -1 means the timer is running and timerExpired holds its end as Unix
        // seconds. Any other value means the timer is paused with that many seconds left.
        if (timerLeft_str == "-1")
        {
            isPause = false;
            isStop = false;
            if(GameManager.current.IsAdmin){
                GameManager.current.SwitchPauseBtn(isPause);
            }
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

            // An end 30 seconds from now gives a dur of 30. An end that passed 5 seconds ago gives
            // -5, which reports 5 seconds overdue.
            int dur = int.Parse(timerExpired_str) - cur_time;
            if (dur > 0)
            {
                if (preData != timerData) {
                    SecondTime = dur;
                }
                
            }
            else
            {
                GameManager.current.isTimeUp(dur*-1);
            }
        }
        else
        {
            isPause = true;
            if(GameManager.current.IsAdmin){
                GameManager.current.SwitchPauseBtn(isPause);
            }
            if (preData != timerData) {
                SecondTime = int.Parse(timerLeft_str);
            }
        }

        preData = timerData;
    }



    public void StopTimer()
    {
        Debug.Log("Timer Stop");
        isStop = true;
        isPause = true;
        SecondTime = 0;
        if(GameManager.current.IsAdmin){
            GameManager.current.SwitchPauseBtn(isPause);
        }
        timer.text = "0:00";
    }


    public void UpdateDay(int inputDay)
    {
        Day.text = "Day " + inputDay;
    }

    public void IsMyTurn(bool myTurn)
    {
        if (myTurn == true)
        {
            playerTurn.text = "My Turn";
        }
        else
        {
            playerTurn.text = "Opponents Turn";
        }
    }

 

    // Update is called once per frame
    void Update()
    {
        if (GameManager.current == null)
            return;

        // The countdown runs only while GameEnd is 0.
        if (SecondTime > 0 && GameManager.current.m_dataJson.GameEnd == 0)
        {

            if (!isPause) {
                SecondTime -= Time.deltaTime;
            }
            // calculate minutes
            int minutes = Mathf.FloorToInt(SecondTime / 60F);

            // calculate seconds
            int seconds = Mathf.FloorToInt(SecondTime - (minutes * 60));
            // For 75.4 seconds, minutes is 1 and seconds is 15, shown as 1:15.
            string timeTxt = string.Format("{0:0}:{1:00}", minutes, seconds);
            timer.text = timeTxt;

            // Reached only on the frame where the decrement crosses below zero, because later
            // frames fail the outer check, so local time-up is reported once.
            if (SecondTime < 0) {
                GameManager.current.isTimeUp_Local();
            }
        }else{
            timer.text = "0:00";
        }

        if(SecondTime < 0){
            timer.text = "0:00";
        }
    }

    /// <summary>
    /// Shows or hides the timer object and each of its parts together.
    /// </summary>
    public void SetActive(bool isActive)
    {
        GameUtils.SetActive(this.gameObject, isActive);
        GameUtils.SetActive(this.playerTurn, isActive, false);
        GameUtils.SetActive(this.timer, isActive, false);
        GameUtils.SetActive(this.Day, isActive, false);
        GameUtils.SetActive(this.dayContainer, isActive);
        GameUtils.SetActive(this.roundIndicator, isActive);
    }
}
