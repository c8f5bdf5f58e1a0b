using System;
using UnityEngine;

/// <summary>
/// The countdown of a game question (GameUI.Bf_Timer): it calls back once when the time runs out
/// and shows the time left in the UILabel of its object, if any.
/// </summary>
public class Timer : MonoBehaviour
{
    /// <summary>
    /// Shown as "mm:ss" when set, as whole seconds otherwise.
    /// </summary>
    public bool showMinutes;

    TimeSpan _timeLeft = TimeSpan.Zero;
    Action _onTimerOver;
    bool _running;

    public TimeSpan TimeLeft
    {
        get { return _timeLeft; }
    }

    /// <summary>
    /// Counts down from duration, from this frame on (startTime is when the caller began it; the
    /// loop's clock does the counting). Nothing is counted when no time is left.
    /// </summary>
    public void StartTimer(TimeSpan duration, Action onTimerOver, DateTime startTime)
    {
        _timeLeft = duration > TimeSpan.Zero ? duration : TimeSpan.Zero;
        _onTimerOver = onTimerOver;
        _running = _timeLeft > TimeSpan.Zero;
        ShowTime();
    }

    /// <summary>
    /// Stops the countdown; TimeLeft keeps what was left.
    /// </summary>
    public void PauseTimer()
    {
        _running = false;
    }

    void Update()
    {
        if (!_running)
            return;

        _timeLeft -= TimeSpan.FromSeconds(Time.deltaTime);
        if (_timeLeft > TimeSpan.Zero)
        {
            ShowTime();
            return;
        }

        _timeLeft = TimeSpan.Zero;
        _running = false;
        ShowTime();

        Action over = _onTimerOver;
        _onTimerOver = null;
        if (over != null)
        {
            over();
        }
    }

    void ShowTime()
    {
        UILabel label = GetComponent<UILabel>();
        if (label == null)
            return;

        // Rounded up, so the label reads 00:00 only once the time is over.
        int seconds = (int)Math.Ceiling(_timeLeft.TotalSeconds);
        if (showMinutes)
            label.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        else
            label.text = seconds.ToString();
    }
}
