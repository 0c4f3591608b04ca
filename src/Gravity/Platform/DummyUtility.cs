/*
 * An ISystemUtility with no platform behind it: the clipboard write is ignored, reads answer
 * immediately and synchronously, and the channel ID is the fixed text "Test".
 */
using System;
using UnityEngine;

namespace Gravity.Platform
{
    public class DummyUtility : ISystemUtility
    {
        public void SetClipboard(string text)
        {
        }

        public void GetClipboard(Action<string> callback)
        {
            callback(string.Empty);
        }

        public string GetChannelID()
        {
            return "Test";
        }
    }
}
