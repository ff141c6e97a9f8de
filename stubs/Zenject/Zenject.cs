// Stand-in for the Zenject dependency-injection library (not its code): DiContainer, Installer, [Inject] and the
// Bind chain the game's installers call (Bind/Rebind, To, FromInstance, AsSingle/AsCached/AsTransient, Resolve,
// UnbindAll, Install). The container builds a bound type with its [Inject] constructor (else its public
// constructor with the fewest parameters), resolving each parameter from its bindings, then fills its
// [Inject] fields, properties and methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>
    /// Keeps one Binding per contract type and resolves it to a fixed instance, one object per
    /// binding, one object per concrete type, or a new object built by reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field |
                    AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class InjectAttribute : Attribute
    {
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public abstract class Installer
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    internal enum BindScope { Transient, Cached, Single }

    internal sealed class Binding
    {
        public Type Contract;
        public Type Concrete;
        public bool HasInstance;
        public object Instance;
        public BindScope Scope = BindScope.Transient;
        public bool Made;
        public object Cached;
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, Binding> mBindings = new Dictionary<Type, Binding>();
        // AsSingle: one object a concrete type, shared by every contract bound to it.
        private readonly Dictionary<Type, object> mSingles = new Dictionary<Type, object>();
        private readonly HashSet<Type> mBuilding = new HashSet<Type>();

        public ConcreteBinder<TContract> Bind<TContract>()
        {
            var binding = new Binding { Contract = typeof(TContract), Concrete = typeof(TContract) };
            // A second Bind of the same contract replaces the first here, whereas Zenject keeps
            // both bindings and throws on Resolve when several match.
            mBindings[typeof(TContract)] = binding;
            return new ConcreteBinder<TContract>(binding);
        }

        public ConcreteBinder<TContract> Rebind<TContract>()
        {
            Unbind<TContract>();
            return Bind<TContract>();
        }

        private bool Unbind<TContract>()
        {
            return mBindings.Remove(typeof(TContract));
        }

        public void UnbindAll()
        {
            mBindings.Clear();
            mSingles.Clear();
        }

        public void Install<TInstaller>() where TInstaller : Installer
        {
            var installer = (TInstaller)Instantiate(typeof(TInstaller));
            installer.Container = this;
            installer.InstallBindings();
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        private object Resolve(Type contract)
        {
            Binding binding;
            if (!mBindings.TryGetValue(contract, out binding))
            {
                if (contract == typeof(DiContainer)) return this;
                throw new ZenjectException("Unable to resolve type '" + contract.FullName + "': nothing is bound to it.");
            }
            return Provide(binding);
        }

        private object Provide(Binding b)
        {
            if (b.HasInstance) return b.Instance;
            switch (b.Scope)
            {
                case BindScope.Cached:
                    if (!b.Made)
                    {
                        b.Cached = Instantiate(b.Concrete);
                        b.Made = true;
                    }
                    return b.Cached;
                case BindScope.Single:
                    object single;
                    if (!mSingles.TryGetValue(b.Concrete, out single))
                    {
                        single = Instantiate(b.Concrete);
                        mSingles[b.Concrete] = single;
                    }
                    return single;
                default:
                    return Instantiate(b.Concrete);
            }
        }

        private object Instantiate(Type concrete)
        {
            if (concrete.IsAbstract || concrete.IsInterface)
                throw new ZenjectException("Cannot instantiate abstract type or interface '" + concrete.FullName + "'.");
            if (!mBuilding.Add(concrete))
                throw new ZenjectException("Circular dependency found while building '" + concrete.FullName + "'.");
            try
            {
                ConstructorInfo ctor = ChooseConstructor(concrete);
                object obj;
                if (ctor == null)
                {
                    if (!concrete.IsValueType)
                        throw new ZenjectException("No constructor found for type '" + concrete.FullName + "'.");
                    obj = Activator.CreateInstance(concrete);
                }
                else
                {
                    object[] args = ctor.GetParameters().Select(ResolveParameter).ToArray();
                    obj = ctor.Invoke(args);
                }
                Inject(obj);
                return obj;
            }
            finally
            {
                mBuilding.Remove(concrete);
            }
        }

        // Fills the [Inject] fields and properties of an object, then calls its [Inject] methods.
        private void Inject(object injectable)
        {
            if (injectable == null) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var chain = new List<Type>();
            for (Type t = injectable.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (var f in t.GetFields(flags))
                    if (f.IsDefined(typeof(InjectAttribute), true)) f.SetValue(injectable, Resolve(f.FieldType));
                foreach (var p in t.GetProperties(flags))
                    if (p.IsDefined(typeof(InjectAttribute), true) && p.CanWrite) p.SetValue(injectable, Resolve(p.PropertyType), null);
            }
            foreach (Type t in chain)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (!m.IsDefined(typeof(InjectAttribute), true)) continue;
                    m.Invoke(injectable, m.GetParameters().Select(ResolveParameter).ToArray());
                }
            }
        }

        private object ResolveParameter(ParameterInfo p)
        {
            if (!mBindings.ContainsKey(p.ParameterType) && p.ParameterType != typeof(DiContainer) && p.HasDefaultValue) return p.DefaultValue;
            return Resolve(p.ParameterType);
        }

        private static ConstructorInfo ChooseConstructor(Type concrete)
        {
            var all = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true));
            if (marked != null) return marked;
            var pub = all.Where(c => c.IsPublic).ToArray();
            if (pub.Length == 0) return null;
            return pub.OrderBy(c => c.GetParameters().Length).First();
        }
    }

    // Bind<T>() ...: where the object comes from (To, FromInstance) and how long it lives (AsSingle, AsCached,
    // AsTransient).
    public class ScopeBinder
    {
        internal readonly Binding mBinding;

        internal ScopeBinder(Binding binding) { mBinding = binding; }

        // One object for every contract bound to the same concrete type.
        public void AsSingle() { mBinding.Scope = BindScope.Single; }

        // One object for this binding.
        public void AsCached() { mBinding.Scope = BindScope.Cached; }

        // A new object each time it is resolved.
        public void AsTransient() { mBinding.Scope = BindScope.Transient; }
    }

    public class FromBinder<TContract> : ScopeBinder
    {
        internal FromBinder(Binding binding) : base(binding) { }

        public ScopeBinder FromInstance(TContract instance)
        {
            mBinding.HasInstance = true;
            mBinding.Instance = instance;
            return this;
        }
    }

    public class ConcreteBinder<TContract> : FromBinder<TContract>
    {
        internal ConcreteBinder(Binding binding) : base(binding) { }

        public FromBinder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            mBinding.Concrete = typeof(TConcrete);
            return this;
        }
    }
}
