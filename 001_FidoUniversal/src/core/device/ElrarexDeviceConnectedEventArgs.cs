/*
 * Carries the recognized device's summary to ElrarexDeviceConnected subscribers.
 */
using System;
using FidoUniversal.domain.js;

namespace FidoUniversal.core.device
{
    public class ElrarexDeviceConnectedEventArgs : EventArgs
    {
        public SimpleDevice SimpleDevice { get; set; }
    }
}
