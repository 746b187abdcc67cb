namespace EasyTrackerDomainModel.Base
{
    /// <summary>A pair for the autocomplete lists: Label is shown, Value is taken.</summary>
    public class Tuple<T1, T2>
    {
        public Tuple(T1 label, T2 value)
        {
            Label = label;
            Value = value;
        }

        public T1 Label { get; private set; }
        public T2 Value { get; private set; }
    }
}
