/*
 * Checks AGUI's mouse-over test and its enter and exit events against the stub's mouse and screen.
 * Handler from the Manager tests logs the events.
 */
using System.Collections.Generic;
using Obvobex;
using UnityEngine;
using Xunit;

namespace Obvobex.Tests
{
    public class AguiTests
    {
        [Fact]
        public void MouseOverFiresEnterOnceAndExitOnLeaving()
        {
            List<string> log = new List<string>();
            Manager.RegisterComponent(new Handler("enter", log), 0, "Entered");
            Manager.RegisterComponent(new Handler("exit", log), 0, "Left");
            Rect rect = new Rect(10, 10, 20, 20);
            Screen.height = 100;
            // With Screen.height 100, mouse y 85 becomes 15 in GUI coordinates, inside the rect's
            // 10 to 30.
            Input.mousePosition = new Vector3(15, 85, 0);
            bool over = false;

            Assert.True(AGUI.MouseOverGUI(rect, ref over, "Entered", "Left"));
            // Still over, so no second enter is logged.
            Assert.True(AGUI.MouseOverGUI(rect, ref over, "Entered", "Left"));
            Engine.Step();
            Input.mousePosition = new Vector3(50, 50, 0);
            Assert.False(AGUI.MouseOverGUI(rect, ref over, "Entered", "Left"));
            // A passed position overrides the mouse, so (15, 85) enters again.
            Assert.True(AGUI.MouseOverGUI(rect, ref over, "Entered", "Left", new Vector3(15, 85, 0)));
            Assert.Equal(new[] { "enter", "exit", "enter" }, log);

            Assert.True(AGUI.MouseOverGUI(rect, new Vector3(29, 71, 0)));
            // Without a position, the mouse at (50, 50) is used, and it lies outside.
            Assert.False(AGUI.MouseOverGUI(rect));
        }

        [Fact]
        public void WindowIdsDiffer()
        {
            Assert.NotEqual(AGUI.GetUIDforWindow(), AGUI.GetUIDforWindow());
        }
    }
}
