/*
 * Controls game time scaling with four tools. A counted pause zeroes Time.timeScale and restores
 * the earlier value when the last hold is released. Real-time waits keep running while the scale
 * is zero. A slow-motion coroutine eases the scale down and back up. Delayed method calls are
 * timed in real seconds. Pause, UnPause, SlowMo and ResetTimeScale all share the pause count and
 * write Time.timeScale, so SlowMo rechecks the count every frame, and only one slow-motion run is
 * active at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class JALVANEXTime
{
    static int m_pauseCount = 0;
    static float m_cachedTimeScale;
    
    public static void Pause()
    {
        // Only the first hold caches and zeroes the scale. For example, Pause, Pause, UnPause
        // leaves the game paused, and a second UnPause restores the cached scale.
        m_pauseCount++;
        if(m_pauseCount == 1)
        {
            m_cachedTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }
    }
    
    public static void UnPause()
    {
        m_pauseCount--;
        // Only the last hold's release restores the scale; extra UnPause calls clamp the count at
        // zero instead of going negative.
        if(m_pauseCount <= 0)
        {
            if(m_pauseCount == 0)
                Time.timeScale = m_cachedTimeScale;
            m_pauseCount = 0;
        }
    }
    
    public static void ResetTimeScale()
    {
        // Drops every pause hold and forces normal speed, discarding the cached scale.
        m_pauseCount = 0;
        Time.timeScale = 1.0f;
    }

    public static bool IsPaused()
    {
        return m_pauseCount > 0;
    }

    /// <summary>
    /// Real time, unaffected by timeScale, so waits still advance while paused.
    /// </summary>
    public static float realtimeSinceStartup
    {
        get {
            return Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Yields once per frame until sec real seconds have passed; with sec at or below zero it
    /// finishes without yielding.
    /// </summary>
    public static IEnumerator WaitForRealtimeSeconds(float sec)
    {
        float start = realtimeSinceStartup;
        while(realtimeSinceStartup - start < sec)
        {
            yield return 1;
        }
    }


    static bool m_bSlowMoInAction = false;
    static float m_slowMoRTStart = 0.0f;
    public static IEnumerator SlowMo(float timeScale, float timeScaleRate, float duration, bool bIgnorePause)
    {
        // The start time is stored before the busy check. A second call while a run is active
        // therefore restarts that run's slow phase timer, and the second call itself only waits
        // for the run to finish.
        m_slowMoRTStart = realtimeSinceStartup;
        
        if(m_bSlowMoInAction)
        {
            while(m_bSlowMoInAction)
            {
                yield return null;
            }
            yield break;
        }
        
        m_bSlowMoInAction = true;

        // Waits out any pause before sampling the scale to return to, so the zero pause scale is
        // not saved as the one to restore.
        while(m_pauseCount > 0)
        {
            yield return null;
        }
        
        float oldTimeScale = Time.timeScale;
        
        float fixedTime = Time.fixedDeltaTime;
        
        while(realtimeSinceStartup-m_slowMoRTStart < duration)
        {
            if(m_pauseCount <= 0 || bIgnorePause)
            {
                // Time.deltaTime already shrinks with the scale, so dividing by the scale (floored
                // at 0.02) keeps the step roughly tied to real time. For example, rate 1 with
                // deltaTime 0.01 at scale 1 subtracts 0.01. At or below the target, the scale
                // snaps to it.
                if (Time.timeScale > timeScale)
                    Time.timeScale -= timeScaleRate * Time.deltaTime / Mathf.Max(Time.timeScale, 0.02f);
                else
                    Time.timeScale = timeScale;
                
                // With fixedDeltaTime at the scale divided by 50, physics keeps about 50 steps per
                // real second during the effect.
                Time.fixedDeltaTime = Time.timeScale * (1/50f);
            }
            
            yield return null;
        }
        
        // Ramps back up to the saved scale, and also keeps waiting while paused unless
        // bIgnorePause is set.
        while (Time.timeScale < oldTimeScale || (m_pauseCount > 0 && !bIgnorePause))
        {
            if(m_pauseCount <= 0 || bIgnorePause)
            {
                Time.timeScale += timeScaleRate * Time.deltaTime / Mathf.Max(Time.timeScale, 0.02f);
                Time.fixedDeltaTime = Time.timeScale * (1/50f);
            }
            
            yield return null;
        }
        // Sets the exact saved values, since the last ramp step can overshoot.
        Time.timeScale = oldTimeScale;

        Time.fixedDeltaTime = fixedTime;
        
        m_bSlowMoInAction = false;
    }
    
    
    /// <summary>
    /// Works like Invoke, but the delay counts real seconds, so it still elapses while paused. The
    /// coroutine runs on b and stops if b is destroyed or its GameObject is deactivated.
    /// </summary>
    public static void InvokeRT(MonoBehaviour b, string methodName, float realTime)
    {
        b.StartCoroutine(InvokeRTCoroutine(b, methodName, realTime));
    }
    
    public static IEnumerator InvokeRTCoroutine(MonoBehaviour b, string methodName, float realTime)
    {
        float startTime = Time.realtimeSinceStartup;
        
        while(Time.realtimeSinceStartup - startTime < realTime)
        {
            yield return 1;
        }
        
        // The method is looked up by name on b, as with any Invoke.
        b.Invoke(methodName, 0);
    }
}
