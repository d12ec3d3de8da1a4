/*
 * Typed input reading kept with its previous value and tagged by a fixed action index; Update
 * shifts Value into LastValue before storing the new one.
 */
namespace ELNERA.BaseVR {
    public class InputValue<T> : IInputValue<T> where T : struct {
        public T LastValue { get; private set; }
        public T Value { get; private set; }

        public int ActionIndex { get; }

        public InputValue(int actionIndex) {
            this.ActionIndex = actionIndex;
        }

        public virtual void Update(T newValue) {
            this.LastValue = this.Value;
            this.Value = newValue;
        }
    }
}
