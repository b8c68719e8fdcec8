using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The developer console, driven through the player's scene as a user types.</summary>
    public class ConsoleTests
    {
        static ConsoleTests()
        {
            Player.Scene.BuildConsole();
            Engine.RunFrame();
        }

        private static void Enter(string text)
        {
            Engine.Type(text);
            Engine.Press(KeyCode.Return);
            Engine.RunFrame();
        }

        [Fact]
        public void LinesRunTheirCommands()
        {
            Enter("ent_create box");
            Enter("ent_create_at_position crate (1.0,2.0,3.0)");
            Enter("gfx_camera_fov 50");
            Enter("cfg_load autoexec");
            Enter("ent_list Camera");
            Enter("gfx_quality 3");

            Assert.NotNull(GameObject.Find("box"));
            Assert.Equal(new Vector3(1f, 2f, 3f), GameObject.Find("crate").transform.position);
            Assert.Equal(50f, Camera.main.fieldOfView);
            Assert.Equal(0.5f, Camera.main.nearClipPlane);
            Assert.Equal(500f, Camera.main.farClipPlane);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.Contains("] ent_create box", Engine.Screen);
            Assert.Contains("Main Camera", Engine.Screen);
        }

        [Fact]
        public void TabCompletesAndUpRecallsTheLastLine()
        {
            Engine.Type("ent_c");
            Engine.Press(KeyCode.Tab);
            Engine.RunFrame();
            Assert.Contains("> ent_create", Engine.Screen);

            Enter(" twin");
            Engine.Press(KeyCode.UpArrow);
            Engine.Press(KeyCode.Return);
            Engine.RunFrame();

            Assert.Equal(2, Engine.Screen.Count(line => line == "] ent_create twin"));

            // A space completes the typed start to the first suggestion, also to one whose
            // command takes no parameters.
            Engine.Type("my");
            Engine.RunFrame();
            Engine.Type(" ");
            Engine.RunFrame();
            Assert.Contains("> my_command_name ", Engine.Screen);
            Enter("");
        }

        [Fact]
        public void WrongLinesShowTheirErrorAndRunNothing()
        {
            Enter("no_such_command");
            Enter("ent_create");

            Assert.Contains("Can't find command no_such_command.", Engine.Screen);
            Assert.Contains("Wrong parameter count for command ent_create.", Engine.Screen);
            Assert.Null(GameObject.Find("newEntity"));
        }
    }
}
