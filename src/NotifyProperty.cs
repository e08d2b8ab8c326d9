namespace DBUserPasswordManager
{
    /// <summary>
    /// A property value that tells its owner to raise PropertyChanged whenever it is set.
    /// </summary>
    public class NotifyProperty<T>
    {
        private readonly IRaisePropertyChanged _owner;
        private readonly string _name;

        public NotifyProperty(IRaisePropertyChanged owner, string name, T value)
        {
            _owner = owner;
            _name = name;
            Value = value;
        }

        public T Value { get; private set; }

        public void SetValue(T value)
        {
            Value = value;
            _owner.RaisePropertyChanged(_name);
        }
    }
}
