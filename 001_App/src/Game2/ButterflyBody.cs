using System;
using App.Views;
using Common2;
using UnityEngine;

namespace Game2
{
    /// <summary>
    /// A display object placed on the isometric map: logical position and heading, sizes, the
    /// animation sink that orders it in depth, and listeners told after every move or turn.
    /// </summary>
    public interface ButterflyBody
    {
        /// <summary>The logical position.</summary>
        ClientConfig A();
        /// <summary>Moves the object to the logical position.</summary>
        void A(ClientConfig position);
        /// <summary>Turns the object to the heading, in radians.</summary>
        void A(float heading);
        /// <summary>Binds the object to the sink, after unbinding it from the previous one.</summary>
        void A(IAnimationSink sink);
        void A(Action<ButterflyBody> listener);
        void a(Action<ButterflyBody> listener);
        /// <summary>The size of the rendered bounds.</summary>
        ClientConfig B();
        /// <summary>The logical size on the map.</summary>
        ClientConfig b();
        Transform C();
        /// <summary>The sink the object is bound to.</summary>
        IAnimationSink c();
        /// <summary>False once the object has been removed.</summary>
        bool D();
        /// <summary>Unbinds the object and destroys it.</summary>
        void d();

        Transform GetTransform();
        ClientConfig GetPosition();
        void ApplyPosition(ClientConfig pos);
        float GetHeading();
        void ApplyHeading(float angle);
        ClientConfig GetBounds();
        void AttachToContainer(IAnimationSink follower);
        void Remove4();
    }
}
