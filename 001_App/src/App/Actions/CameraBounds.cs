/*
 * Keeps an orthographic camera's view inside a world rectangle given by its top-left and
 * bottom-right corners, moving the centre so the visible edges stay within it. Non-orthographic
 * cameras get the position back unchanged.
 */
using UnityEngine;

namespace App.Actions
{
  public class CameraBounds : Game2.ICameraBounds
  {
    private Vector2 topLeft;
    private Vector2 bottomRight;

    public CameraBounds(Vector2 topLeft, Vector2 bottomRight)
    {
      this.topLeft = topLeft;
      this.bottomRight = bottomRight;
    }

    public Vector3 Clamp(Camera camera, Vector3 position)
    {
      if (!camera.isOrthoGraphic)
        return position;

      // orthographicSize is half the view height, so with topLeft.y 10 and size 3 the centre y is
      // capped at 7.
      float halfHeight = camera.orthographicSize;
      if (position.y > topLeft.y - halfHeight)
        position.y = topLeft.y - halfHeight;
      else if (position.y < bottomRight.y + halfHeight)
        position.y = bottomRight.y + halfHeight;

      float aspect = (float)Screen.width / (float)Screen.height;
      // Half width comes from the screen aspect ratio; a 1920 by 1080 screen with size 3 gives
      // about 5.33.
      float halfWidth = halfHeight * aspect;
      if (position.x < topLeft.x + halfWidth)
        position.x = topLeft.x + halfWidth;
      else if (position.x > bottomRight.x - halfWidth)
        position.x = bottomRight.x - halfWidth;

      return position;
    }
  }
}
