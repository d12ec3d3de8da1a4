using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
  /// <summary>
  /// Class to manage utilities to teleport the players
  /// </summary>
  public static class TeleportUtils
  {
    /// <summary>Calculates the teleport position of a player</summary>
    public static void GetTeleportPosition(Transform origin, int playerCount, int playerIndex, float spacing, out Vector3 targetPosition, out Quaternion targetRotation)
    {
      GetTeleportPosition(origin.position, origin.rotation, playerCount, playerIndex, spacing, out targetPosition, out targetRotation);
    }

    /// <summary>Calculates the teleport position of a player</summary>
    public static void GetTeleportPosition(Vector3 originPosition, Quaternion originRotation, int playerCount, int playerIndex, float spacing, out Vector3 targetPosition, out Quaternion targetRotation)
    {
      Vector3 pos = originPosition;
      Vector3 forwardPoint = pos + originRotation * Vector3.forward * spacing;

      int positions = Mathf.Max(playerCount - 1, 1);
      float ratio = (180f / positions);

      Vector3 dir = (originRotation * Vector3.left).SetY(0f);
      Vector3 radialDir = (Quaternion.Euler(0f, -ratio * playerIndex, 0f)) * dir;

      // Player will be placed in a radial position placed at "spacing" distance
      // and looking towards the user origin.
      targetPosition = pos + radialDir * spacing;
      Vector3 targetDir = forwardPoint - targetPosition;
      targetRotation = Quaternion.LookRotation(targetDir, Vector3.up);
    }
  }
}
