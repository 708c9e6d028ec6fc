// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the MonoBehaviour base of every UI component,
// with its messages as protected virtual methods so that subclasses can extend them.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
