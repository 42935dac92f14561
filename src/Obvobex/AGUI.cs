/*
 * Tests whether the mouse is inside a GUI rectangle and hands out random window ids. Unity's
 * screen y grows upward and GUI rects measure y from the top, so every overload flips y before
 * testing. All three overloads store the rendered frame in which the pointer was last found inside
 * any rect. The stateful overload reads that shared frame, so calls made earlier in the same frame
 * decide whether its exit message is sent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Obvobex
{
    public static class AGUI
    {
        /// <summary>
        /// Every id ever returned is kept here and never removed, so ids stay unique for the whole
        /// run.
        /// </summary>
        private static List<int> listOfUIDs = new List<int>();
        private static int lastRenderedFrame = 0;

        public static bool MouseOverGUI(Rect rect, ref bool lastOverCondition,
            string enterGUIMessage, string exitGUIMessage,
            params Vector3[] inputMousePosition)
        {
            // The params array only makes the position optional: its first element is used if
            // present, any further elements are ignored, and with none the live mouse position is
            // read.
            Vector3 mousePosition = inputMousePosition.Length == 0 ? Input.mousePosition : inputMousePosition[0];
            // Converts to GUI space: with Screen.height 600, a mouse y of 100 becomes 500.
            mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
            if (rect.Contains(mousePosition))
            {
                // The enter message fires only on an outside-to-inside transition, and an empty
                // message suppresses the event.
                if (!lastOverCondition)
                {
                    if (enterGUIMessage != string.Empty)
                    {
                        Manager.Event(enterGUIMessage);
                    }
                }
                lastOverCondition = true;
                lastRenderedFrame = Time.renderedFrameCount;
                return true;
            }

            // The pointer was already outside, so there is no transition and nothing to report.
            if (lastOverCondition == false)
            {
                return false;
            }
            lastOverCondition = false;
            if (exitGUIMessage != string.Empty)
            {
                // The exit is skipped if any rect reported the pointer over it earlier in this
                // rendered frame.
                if (lastRenderedFrame != Time.renderedFrameCount)
                    Manager.Event(exitGUIMessage);
            }

            return false;
        }

        public static bool MouseOverGUI(Rect rect, Vector3 mousePosition)
        {
            mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
            bool isOver = rect.Contains(mousePosition);
            if (isOver)
                lastRenderedFrame = Time.renderedFrameCount;
            return isOver;
        }

        public static bool MouseOverGUI(Rect rect)
        {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
            bool isOver = rect.Contains(mousePosition);
            if (isOver)
                lastRenderedFrame = Time.renderedFrameCount;
            return isOver;
        }

        public static int GetUIDforWindow()
        {
            // The integer Range excludes its upper bound, giving 0 to 999999; on a collision the
            // method draws again recursively.
            int uid = Random.Range(0, 1000000);
            if (listOfUIDs.Contains(uid) == false)
            {
                listOfUIDs.Add(uid);
                return uid;
            }
            return GetUIDforWindow();
        }
    }
}
