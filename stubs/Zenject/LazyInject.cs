// Stand-in for Zenject's LazyInject<T>: resolves its contract on the first read of Value.
namespace Zenject
{
    public partial class LazyInject<T>
    {
        private readonly DiContainer _container;
        private readonly InjectContext _context;
        private bool _hasValue;
        private T _value;

        public LazyInject(DiContainer container, InjectContext context)
        {
            _container = container;
            _context = context;
        }

        public T Value
        {
            get
            {
                if (!_hasValue)
                {
                    _value = (T)_container.Resolve(_context);
                    _hasValue = true;
                }
                return _value;
            }
        }
    }
}
