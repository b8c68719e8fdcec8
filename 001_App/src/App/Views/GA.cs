/*
 * Declares a sink that binds, unbinds and measures ButterflyBody triggers, and a callback delegate
 * over string-keyed arguments.
 */
using App.Views;
using Game2;
using System.Collections.Generic;
using UnityEngine;
namespace App.Views
{
    public interface IAnimationSink
    {
        void Bind(ButterflyBody trigger);
        void Unbind(ButterflyBody trigger);
        float Measure(ButterflyBody trigger);
    }
    public delegate void Callback<T>(Dictionary<string, T> args, object[] passback);
}
