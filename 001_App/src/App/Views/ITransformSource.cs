/*
 * Declares a source of CameraFollowState positions with reset, move, rotate and scale.
 */
using Game2;
using UnityEngine;
namespace App.Views
{
    public interface ITransformSource
    {
        CameraFollowState GetPosition();
        void Reset();
        void Move();
        void Rotate();
        void Scale(float factor);
    }
}
