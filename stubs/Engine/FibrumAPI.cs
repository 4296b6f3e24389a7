// Stand-in of the headset maker's SDK (Assets.FibrumAPI.Scripts), not rebuilt: the component
// raises InitializedEvent once after every Start has run; its trials service grants none; its
// analytics service prints each event with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.FibrumAPI.Scripts
{
    public enum CustomEventType
    {
        SessionStart,
        PlayTime
    }

    public class FDPCustomEvent
    {
        public enum EventType
        {
            SettingStateChanged,
            PopupOpened,
            PopupViewed,
            LevelStarted
        }
    }

    public class FibrumAPI : MonoBehaviour
    {
        public static FibrumAPI Instance;
        public Dictionary<string, int> Trials = new Dictionary<string, int> { { "default", 0 } };
        private bool initialized;

        public static event EventHandler InitializedEvent;

        private void Awake()
        {
            Instance = this;
        }

        // The first Update comes after every Start of the first frame.
        private void Update()
        {
            if (initialized)
                return;
            initialized = true;
            InitializedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SetTrialsData(string key, int value)
        {
            Trials[key] = value;
        }

        internal static void Reset()
        {
            InitializedEvent = null;
        }
    }

    public class FibrumAPIEvents
    {
        public static readonly FibrumAPIEvents Instance = new FibrumAPIEvents();

        public void SendCustomEvent(CustomEventType type, string[] parameters, string data)
        {
            Print(type.ToString(), parameters);
        }

        public void SendCustomEvent(FDPCustomEvent.EventType type, string[] parameters, string data)
        {
            Print(type.ToString(), parameters);
        }

        private static void Print(string type, string[] parameters)
        {
            Console.WriteLine("[event] " + type + " " + string.Join(" ", parameters.Where(p => p != null)));
        }
    }
}
