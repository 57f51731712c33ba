using UnityEngine;
using velbevex.Signaler.Demos.Demo2;

namespace Player
{
    /// <summary>
    /// The Signaler sample scenes: Hello (the top-level Sender and Receiver), Demo1 (two receivers answer one
    /// broadcast) and Demo2 (ReceiverCreator's Receiver prefabs; U broadcasts to all, a digit to that group).
    /// </summary>
    internal static class SampleScenes
    {
        public static void Register()
        {
            Host.RegisterScene("Hello", Hello);
            Host.RegisterScene("Demo1", () => Make.Add<velbevex.Signaler.Demos.Demo1.Demo1>(Make.Obj("Demo1")));
            Host.RegisterScene("Demo2", Demo2);
        }

        private static void Hello()
        {
            Make.Add<global::Receiver>(Make.Obj("Receiver"));
            Make.Add<global::Sender>(Make.Obj("Sender"));
        }

        private static void Demo2()
        {
            var prefab = Host.BuildAsset(() =>
            {
                GameObject cube = Make.Obj("Receiver");
                Make.Add<SpriteRenderer>(cube);
                return Make.Add<velbevex.Signaler.Demos.Demo2.Receiver>(cube);
            });
            Make.Add<ReceiverCreator>(Make.Obj("ReceiverCreator"), ("receiverPrefab", prefab));
            Make.Add<velbevex.Signaler.Demos.Demo2.Sender>(Make.Obj("Sender"),
                ("cubeUpdate", new CubeUpdate { text = "Hello cubes!", color = Color.red }));
        }
    }
}
