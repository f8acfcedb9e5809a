// The player's console shell: reads commands, one a line,
// drives the player with them and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace StandIn
{
    /// <summary>A stand-in widget that has something to show (a label's text, a sprite's name...).</summary>
    internal interface IShown { string Shown { get; } }

    public static class Shell
    {
        static TextWriter s_pOut = Console.Out;

        /// <summary>Prints a line of the game's own (an opened address, a quit).</summary>
        public static void Say(string line) { s_pOut.WriteLine(line); s_pOut.Flush(); }

        /// <summary>Runs the player: loads the first scene, then runs each command read until quit or the end of input.</summary>
        public static void Run(TextReader input, TextWriter output, string firstScene)
        {
            s_pOut = output;
            PlayerPrefs.UseFile(Path.Combine(Environment.CurrentDirectory, "playerprefs.json"));
            Player.LoadScene(firstScene);
            string line;
            while (!Player.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                string reply = Execute(line);
                if (reply.Length > 0) Say(reply);
            }
        }

        /// <summary>One command; the answer is what the shell prints for it.</summary>
        public static string Execute(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return string.Empty;
            try
            {
                switch (w[0])
                {
                    case "frames": Player.Frames(int.Parse(w[1])); return string.Empty;
                    case "wait": Player.Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); return string.Empty;
                    case "scene": return Player.ActiveScene ?? string.Empty;
                    case "where":
                        GameObject at = Find(w[1]);
                        if (at == null) return "error: no object at " + w[1];
                        Vector3 p = at.transform.position;
                        return p.x.ToString("0.##", CultureInfo.InvariantCulture) + " " + p.y.ToString("0.##", CultureInfo.InvariantCulture);
                    case "show": return Show(w.Length > 1 ? Rest(line, 1) : null);
                    case "call":
                        int n = Array.FindIndex(w, 1, x => x.Substring(x.LastIndexOf('/') + 1).Contains('.'));
                        return CallMethod(string.Join(" ", w, 1, n), w.Skip(n + 1).ToArray());
                    case "tap": return Tap(Rest(line, 1));
                    case "touch": return Touch(Rest(line, 1));
                    case "input": return SetInput(w[1], Rest(line, 2));
                    case "key":
                        if (w[1] != "escape") return "error: unknown key " + w[1];
                        Input.PressKey(KeyCode.Escape);
                        Player.Frame();
                        return string.Empty;
                    case "pause":
                        Player.Pause(w[1] == "on");
                        Player.Frame();
                        return string.Empty;
                    case "mouse":
                        Input.Mouse(w[1], float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
                        Player.Frame();
                        return string.Empty;
                    default: return "error: unknown command " + w[0];
                }
            }
            catch (Exception e) when (!(e is TargetInvocationException))
            {
                return "error: " + e.Message;
            }
        }

        static string Rest(string line, int words)
        {
            string s = line.Trim();
            for (int i = 0; i < words; i++)
            {
                int sp = s.IndexOf(' ');
                s = sp < 0 ? string.Empty : s.Substring(sp + 1).TrimStart();
            }
            return s;
        }

        // ---- paths ----

        /// <summary>The object at PATH: names joined by '/', a step Name#N being the Nth of that name.</summary>
        public static GameObject Find(string path)
        {
            IList<Transform> level = Player.Roots().Select(r => r.transform).ToList();
            Transform found = null;
            foreach (string step in path.Trim('/').Split('/'))
            {
                string name = step;
                int n = 1, hash = step.LastIndexOf('#');
                if (hash > 0 && int.TryParse(step.Substring(hash + 1), out n)) name = step.Substring(0, hash);
                else n = 1;
                found = level.Where(t => t.name == name).Skip(n - 1).FirstOrDefault();
                if (found == null) return null;
                level = found.m_lChildren.ToList();
            }
            return found != null ? found.gameObject : null;
        }

        static string Step(Transform t)
        {
            IEnumerable<Transform> siblings = t.parent != null ? (IEnumerable<Transform>)t.parent.m_lChildren : Player.Roots().Select(r => r.transform);
            int n = siblings.Where(s => s.name == t.name).ToList().IndexOf(t) + 1;
            return n > 1 ? t.name + "#" + n : t.name;
        }

        public static string PathOf(GameObject go)
        {
            string path = Step(go.transform);
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = Step(t) + "/" + path;
            return path;
        }

        // ---- commands ----

        static string Show(string path)
        {
            StringBuilder sb = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject r in Player.Roots()) ShowTree(r, sb);
            }
            else
            {
                GameObject go = Find(path);
                if (go == null) return "error: no object at " + path;
                ShowTree(go, sb);
            }
            return sb.ToString().TrimEnd('\n');
        }

        static void ShowTree(GameObject go, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(PathOf(go));
            foreach (Component c in go.GetComponents<Component>())
            {
                IShown s = c as IShown;
                if (s != null && (!(c is Behaviour) || ((Behaviour)c).enabled)) sb.Append("  ").Append(s.Shown);
            }
            sb.Append('\n');
            foreach (Transform child in go.transform.m_lChildren.ToArray()) ShowTree(child.gameObject, sb);
        }

        static string CallMethod(string target, string[] args)
        {
            int slash = target.LastIndexOf('/'), dot = target.LastIndexOf('.');
            string typeName = target.Substring(slash + 1, dot - slash - 1), method = target.Substring(dot + 1);
            Component c = slash < 0 ? Player.FindActive(typeName) : Nearest(Find(target.Substring(0, slash)), typeName);
            if (c == null) return "error: no active " + typeName + (slash < 0 ? string.Empty : " at " + target.Substring(0, slash));
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(x => x.Name == method && x.GetParameters().Length <= args.Length && (x.GetParameters().Length > 0 || args.Length == 0))
                .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) return "error: " + typeName + " has no public " + method + " for " + args.Length + " argument(s)";
            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                string a = i == ps.Length - 1 ? string.Join(" ", args.Skip(i)) : args[i];
                Type t = ps[i].ParameterType;
                values[i] = t == typeof(string) ? a : t.IsEnum ? Enum.Parse(t, a, true) : Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
            }
            object result = null;
            Player.Guard(() => result = m.Invoke(c, values));
            return m.ReturnType == typeof(void) ? string.Empty : (result ?? "null").ToString();
        }

        /// <summary>The component of the type on the active object or its nearest parent holding one (a row's button targets its row).</summary>
        static Component Nearest(GameObject go, string typeName)
        {
            for (Transform t = go != null && go.activeInHierarchy ? go.transform : null; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>()) if (c.GetType().Name == typeName) return c;
            return null;
        }

        static string Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null) return "error: no object at " + path;
            if (!go.activeInHierarchy) return "error: " + path + " is not active";
            go.SendMessage("OnClick");
            return string.Empty;
        }

        static string Touch(string path)
        {
            GameObject go = Find(path);
            if (go == null) return "error: no object at " + path;
            Vector3 s = Camera.main.WorldToScreenPoint(go.transform.position);
            Input.Mouse("down", s.x, s.y);
            Player.Frame();
            Input.Mouse("up", s.x, s.y);
            Player.Frame();
            return string.Empty;
        }

        static string SetInput(string path, string text)
        {
            GameObject go = Find(path);
            if (go == null) return "error: no object at " + path;
            UIInput input = go.GetComponents<UIInput>().FirstOrDefault();
            if (input == null) return "error: no UIInput at " + path;
            input.value = text;
            return string.Empty;
        }
    }
}
