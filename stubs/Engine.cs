// Part of the plain stand-in for the Unity engine: scenes built by name, and the frame loop (Start once,
// FixedUpdate, a minimal physics step with the host's trigger contacts, Update, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new();
        public static readonly List<GameObject> objects = new();
        public static string sceneName, loadingScene;
        // trigger contacts from the host, sent at the end of the next physics step
        public static readonly List<(GameObject obj, string message, Collider2D trigger)> contacts = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> coroutines = new();
        static readonly Vector2 gravity = new(0, -9.81f);
        static int frame;

        // runs the routine to its first yield, and again each time from then on
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)MathF.Round(seconds / Time.deltaTime); frames > 0; frames--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.time = ++frame * Time.deltaTime;

            var components = objects.SelectMany(o => o.components).ToArray();
            var behaviours = components.OfType<MonoBehaviour>().ToArray();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours)
            {
                behaviour.Call("FixedUpdate");
            }
            foreach (var rb in components.OfType<Rigidbody2D>())
            {
                var constantForce = rb.GetComponent<ConstantForce2D>();
                if (constantForce != null && constantForce.enabled)
                {
                    rb.force += constantForce.force;
                }
                // unit mass; drag damps the velocity as Unity's linear drag does
                rb.velocity = (rb.velocity + (gravity * rb.gravityScale + rb.force) * Time.deltaTime) * (1 / (1 + rb.drag * Time.deltaTime));
                rb.force = Vector2.zero;
                rb.transform.position = (Vector2)rb.transform.position + rb.velocity * Time.deltaTime;
            }
            // only an enabled collider makes a contact
            foreach (var (obj, message, trigger) in contacts.ToArray())
            {
                if (trigger.enabled)
                {
                    obj.SendMessage(message, trigger);
                }
            }
            contacts.Clear();
            foreach (var behaviour in behaviours)
            {
                behaviour.Call("Update");
            }

            // a destroyed object's coroutines stop
            foreach (var coroutine in coroutines.ToArray().Where(c => c.until <= Time.time + 0.001f))
            {
                coroutines.Remove(coroutine);
                if (objects.Contains(coroutine.owner.gameObject))
                {
                    StartCoroutine(coroutine.owner, coroutine.routine);
                }
            }

            // a LoadScene takes effect for the next frame: the old scene goes, the new one is built and woken
            if (loadingScene != null)
            {
                objects.Clear();
                coroutines.Clear();
                sceneName = loadingScene;
                loadingScene = null;
                scenes[sceneName]();
                foreach (var obj in objects.ToArray())
                {
                    obj.SendMessage("Awake");
                }
            }
        }
    }
}
