using System;
using UnityEngine;

/// <summary>
/// A turn clock. SetTimer(ms) shows it and counts down in whole seconds on its label; at zero it
/// hides and sends OnTimerEnd up to its screen. SetTimer(0) stops and hides it.
/// </summary>
public class UIClock : MonoBehaviour
{
    private int _nEndTick;
    private bool _bRun;

    public void SetTimer(uint nTime)
    {
        _bRun = nTime > 0;
        _nEndTick = Environment.TickCount + (int)nTime;
        gameObject.SetActive(_bRun);
        if (_bRun)
        {
            ShowTime();
        }
    }

    void Update()
    {
        if (_bRun)
        {
            ShowTime();
            if (Environment.TickCount - _nEndTick >= 0)
            {
                _bRun = false;
                gameObject.SetActive(false);
                SendMessageUpwards("OnTimerEnd");
            }
        }
    }

    void ShowTime()
    {
        int nLeft = Math.Max(0, _nEndTick - Environment.TickCount);
        GetComponentInChildren<UILabel>().text = ((nLeft + 999) / 1000).ToString();
    }
}
