// Stands in for the Unity engine: the Animator's parameters and state machine behaviours, renderers
// and cameras. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly SortedDictionary<string, object> parameters = new SortedDictionary<string, object>();

        // The controller's state machine behaviours.
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        /// <summary>
        /// A trigger is a bool here, true until SetBool clears it, unlike Unity, which resets a
        /// trigger when a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { SetBool(name, true); }

        // The player's part: the controller enters the state of that full path.
        public void EnterState(string fullPath)
        {
            foreach (var b in behaviours.ToArray()) b.OnStateEnter(this, new AnimatorStateInfo(fullPath), 0);
        }

        public override string ToString() { return string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)); }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        readonly string fullPath;
        public AnimatorStateInfo(string fullPath) { this.fullPath = fullPath; }
        /// <summary>
        /// Matches only the exact path given to EnterState, unlike Unity, which also accepts the
        /// state's short name.
        /// </summary>
        public bool IsName(string name) { return name == fullPath; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public override string ToString() { return "sorting " + sortingLayerName + "/" + sortingOrder; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly SortedDictionary<int, float> weights = new SortedDictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
        public float GetBlendShapeWeight(int index) { float v; return weights.TryGetValue(index, out v) ? v : 0; }

        public override string ToString()
        {
            return base.ToString() + " blend shapes " + string.Join(" ", weights.Where(w => w.Value != 0).Select(w => w.Key + "=" + w.Value));
        }
    }

    public class Camera : Behaviour { }
}
