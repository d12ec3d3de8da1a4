/*
 * Lets only one object at a time own the pointer, optionally showing a custom cursor while it
 * holds it. The owner is static, so the lock is shared by every caller in the process. Use claims
 * the pointer, and Release or TryRelease frees it and restores the default cursor. The extension
 * methods are shorthand for the same calls on any object.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public static class PointerManager
    {
        /// <summary>
        /// Null means the pointer is free. Comparisons use object ==, which is reference equality.
        /// </summary>
        private static object _owner;
        public static  bool   CanDebug;

        public static bool CanUse(object toTest)
        {
            // True when the pointer is free or already held by this same object, so an owner can
            // claim again.
            return _owner == null || IsUsing(toTest);
        }

        public static bool IsUsing(object toTest)
        {
            return _owner == toTest;
        }

        public static bool Use(object owner)
        {
            if (!CanUse(owner))
            {
                return false;
            }

            // Claiming again as the current owner just reassigns the same reference.
            _owner = owner;
            return true;
        }

        public static bool Use(object owner, Texture2D cursor)
        {
            if (!Use(owner))
                return false;

            // A null texture restores the system default cursor.
            if (cursor.IsRefNull())
            {
                SetCursor(null, Vector2.zero);
            }
            else
            {
                // The hotspot is the texture's center, e.g. a 32×32 cursor gets pivot (16, 16).
                SetCursor(cursor, new Vector2(cursor.width, cursor.height) / 2);
            }

            return true;
        }

        public static bool TryRelease(object owner)
        {
            // Unlike Release, a non-owner gets false here without an error log.
            if (!IsUsing(owner))
                return false;
            Release(owner);
            return true;
        }

        public static void Release(object owner)
        {
            // When nobody owns the pointer this returns early and leaves the cursor unchanged.
            if (_owner == null)
                return;

            // A non-owner cannot release; the error is logged and the current owner keeps the
            // lock.
            if (_owner != owner)
            {
                Debug.LogError($"{owner} is not the owner - Owner = {_owner}");
                return;
            }

            _owner = null;
            SetCursor(null, Vector2.zero);
        }

        /// <summary>
        /// Clears ownership regardless of who holds it and restores the default cursor.
        /// </summary>
        public static void Reset()
        {
            _owner = null;
            SetCursor(null, Vector2.zero);
        }

        private static void SetCursor(Texture2D cursor, Vector2 pivot)
        {
            Cursor.SetCursor(cursor, pivot, CursorMode.Auto);
        }

        public static bool IsUsingCursor(this object obj)
        {
            return IsUsing(obj);
        }
        
        public static bool TryUseCursor(object obj)
        {
            // False when another object holds the pointer.
            return CanUse(obj) && Use(obj);
        }
    
        public static bool TryUseCursor(object obj, Texture2D cursor)
        {
            return CanUse(obj) && Use(obj, cursor);
        }
    
        public static bool CanUseCursor(this object obj)
        {
            return CanUse(obj);
        }
    
        public static void ReleaseCursor(this object obj)
        {
            Release(obj);
        }

        /// <summary>
        /// With no cursor given, the default cursor is applied on success.
        /// </summary>
        public static bool UseCursor(this object obj, Texture2D cursor = null)
        {
            return Use(obj, cursor);
        }
    }
}
