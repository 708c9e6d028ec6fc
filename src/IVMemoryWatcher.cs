/*
 * Logs the process's allocated and reserved memory once per minute for as long as the component
 * lives, from one static instance kept across scene loads. Awake registers the instance and starts
 * the sampling coroutine; OnDestroy stops it.
 */
#define IV_DEBUG_ON

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

public class IVMemoryWatcher : MonoBehaviour
{
    private static IVMemoryWatcher Instance;

    private Coroutine _coMemoryWatcher = null;

    void Awake()
    {

        // When another instance is already registered, this one returns here without becoming
        // Instance or starting a coroutine.
        if (Instance != null && Instance != this)
        {
            Destroy(Instance);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        _coMemoryWatcher = StartCoroutine(CoMemoryWatcher(60f));
    }

    private IEnumerator CoMemoryWatcher(float seconds)
    {
        // Waits one frame before taking the first sample.
        yield return null;
        while (true)
        {
            long memoryAllocated = Profiler.GetTotalAllocatedMemoryLong();
            long reservedMemory = Profiler.GetTotalReservedMemoryLong();
            Debug.LogFormat("Allocated Memory: " + Utils.GetConvertedByteString(memoryAllocated, SizeUnits.MB, true) + ", Reserved Memory: " + Utils.GetConvertedByteString(reservedMemory, SizeUnits.MB, true));
            // The loop never ends by itself; only StopCoroutine in OnDestroy or the object's
            // destruction ends it.
            yield return new WaitForSeconds(seconds);
        }
    }

    private void OnEnable()
    {
        Debug.Log("IVMemoryWatcher -----> OnEnable");
    }

    private void OnDisable()
    {
        Debug.Log("IVMemoryWatcher -----> OnDisable");
    }

    private void OnDestroy()
    {
        Debug.Log("IVMemoryWatcher -----> OnDestroy");
        if (null != _coMemoryWatcher)
        {
            StopCoroutine(_coMemoryWatcher);
            _coMemoryWatcher = null;
        }
    }
}
