/*
 * Maps abstract types to concrete classes or to ready instances, and builds objects on demand by
 * constructor injection. Get returns a cached instance if one exists. Otherwise it builds the
 * registered concrete type through the public constructor with the most parameters whose
 * parameters it can all fill. The new object is cached under the requested type and passed to
 * every property injector. Each requested type therefore yields one shared instance per container.
 * Dependencies resolve recursively through the same path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MideRel.Utils;

namespace MideRel.Ioc
{
    public class JBIocContainer : IIocContainer
    {
        private const string WRONG_REGISTRATION = "Class {0} does not inherit/implement {1}";
        private const string UNABLE_TO_CREATE_NOT_REGISTERED_FORMAT = "Unable to create since {0} it is not registered";
        private const string UNABLE_TO_CREATE_NO_VALID_FORMAT = "Unable to create {0}, since there is no valid constructor";
        private const string UNABLE_TO_CREATE_DEPENDENCY_FORMAT = "Unable to construct {0}, since dependency {1} is not registered";

        /// <summary>
        /// Source type to concrete class; consulted only when no instance is cached for that source
        /// type.
        /// </summary>
        protected readonly IDictionary<Type, Type> _registeredTypes = new Dictionary<Type, Type>();
        /// <summary>
        /// Source type to instance. Because GetObject checks this first, a later Register of a new
        /// concrete class does not replace an already cached instance.
        /// </summary>
        protected readonly IDictionary<Type, Object> _createdConcretes = new Dictionary<Type, Object>();
        /// <summary>
        /// Applied in registration order to every object created here or registered as an instance;
        /// registering an injector later does not touch objects that already exist.
        /// </summary>
        protected readonly IList<IPropertyInjector> _propertyInjectors  = new List<IPropertyInjector>();

        public JBIocContainer()
        {
        }

        public void Register<T, TConcrete>() where TConcrete : class, T
        {
            Register(typeof (T), typeof (TConcrete));
        }

        public void Register(Type sourceType, Type concreteType)
        {
            ArgumentValidator.AssertNotNull(sourceType, "sourceType");
            ArgumentValidator.AssertNotNull(concreteType, "concreteType");
            // Rejects interfaces, structs and abstract-only mismatches up front, so Activator
            // never receives a type that cannot satisfy the source type.
            if (!concreteType.IsClass || !JBReflectionUtils.IsDerivingFrom(concreteType, sourceType))
            {
                throw new InvalidOperationException(String.Format(WRONG_REGISTRATION, concreteType.FullName, sourceType.FullName));
            }
            // A second registration for the same source type replaces the first mapping instead of
            // throwing.
            if (!_registeredTypes.ContainsKey(sourceType))
            {
                _registeredTypes.Add(sourceType, concreteType);
            }
            else
            {
                _registeredTypes[sourceType] = concreteType;
            }
        }

        public void Register<T, TConcrete>(TConcrete concreteInstance) where TConcrete : class, T
        {
            ArgumentValidator.AssertNotNull(concreteInstance, "concreteInstance");
            Type sourceType = typeof (T);
            // Injection runs before caching, so a supplied instance receives properties from the
            // injectors registered so far, not from later ones.
            InjectProperties(concreteInstance);
            if (!_createdConcretes.ContainsKey(sourceType))
            {
                _createdConcretes.Add(sourceType, concreteInstance);
            }
            else
            {
                _createdConcretes[sourceType] = concreteInstance;
            }
        }

        public T Get<T>()
        {
            return (T) GetObject(typeof(T));
        }

        public void RegisterPropertyInjector(IPropertyInjector injector)
        {
            ArgumentValidator.AssertNotNull(injector, "injector");
            // Contains compares with Equals, so adding the same injector twice still runs it only
            // once per object.
            if (_propertyInjectors.Contains(injector))
            {
                return;
            }
            _propertyInjectors.Add(injector);
        }

        private Object GetObject(Type sourceType)
        {
            if (sourceType == null)
            {
                return null;
            }
            Object result;
            // The cache comes first, which is why instances passed to Register and objects built
            // earlier are returned as they are.
            if (_createdConcretes.TryGetValue(sourceType, out result))
            {
                return result;
            }
            Type concreteType;
            if (!_registeredTypes.TryGetValue(sourceType, out concreteType))
            {
                throw new InvalidOperationException(String.Format(UNABLE_TO_CREATE_NOT_REGISTERED_FORMAT, sourceType.FullName));
            }
            // Each dependency comes from GetObject too, so a chain such as A needing B needing C
            // builds and caches C, then B, then A.
            Object[] constructorDependencies = GetConstructorDependencies(concreteType);
            result = Activator.CreateInstance(concreteType, constructorDependencies);
            // The object is cached before property injection, so any Get for this type made during
            // injection returns this object instead of building another.
            _createdConcretes.Add(sourceType, result);
            InjectProperties(result);
            return result;
        }

        private void InjectProperties(Object injectionTarget)
        {
            if (injectionTarget == null)
            {
                return;
            }
            foreach (IPropertyInjector injector in _propertyInjectors)
            {
                injector.Inject(injectionTarget);
            }
        }

        private Object[] GetConstructorDependencies(Type concreteType)
        {
            ConstructorInfo constructor = GetValidConstructor(concreteType);
            if (constructor == null)
            {
                throw new InvalidOperationException(String.Format(UNABLE_TO_CREATE_NO_VALID_FORMAT, concreteType.FullName));
            }
            ParameterInfo[] constructorParameters = constructor.GetParameters();
            List<Object> results = new List<Object>();
            foreach (ParameterInfo constructorParameter in constructorParameters)
            {
                try
                {
                    // Resolvable types are fetched; unresolvable optional parameters take their
                    // declared default value. GetValidConstructor has already rejected
                    // constructors with unresolvable required parameters.
                    if (CouldHaveInstance(constructorParameter.ParameterType))
                    {
                        results.Add(GetObject(constructorParameter.ParameterType));
                    }
                    else if (constructorParameter.IsOptional)
                    {
                        results.Add(constructorParameter.DefaultValue);
                    }
                }
                catch (Exception e)
                {
                    // Any failure while resolving a parameter is wrapped with the outer type's
                    // name, so deep failures surface as a chain of nested exceptions, one per
                    // level.
                    throw new InvalidOperationException(
                        String.Format(UNABLE_TO_CREATE_DEPENDENCY_FORMAT, concreteType.FullName,
                                      constructorParameter.ParameterType.FullName), e);
                }
            }
            return results.ToArray();
        }

        private ConstructorInfo GetValidConstructor(Type concreteType)
        {
            ConstructorInfo[] constructors = concreteType.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            var orderedConstructors = new List<ConstructorInfo>(constructors);
            // The comparison is negated to sort by parameter count, largest first. For
            // constructors with 0, 2 and 1 parameters the order becomes 2, 1, 0, so the richest
            // usable constructor wins.
            orderedConstructors.Sort((constructorA, constructorB) => -constructorA.GetParameters().Length.CompareTo(constructorB.GetParameters().Length));
            ConstructorInfo validConstructor = null;
            foreach (ConstructorInfo constructor in orderedConstructors)
            {
                // Assumed valid until a parameter proves otherwise; the first constructor that
                // survives the inner loop ends the search.
                validConstructor = constructor;
                ParameterInfo[] parameters = constructor.GetParameters();
                foreach (ParameterInfo constructorParameter in parameters)
                {
                    // A parameter is acceptable when the container can supply it or when it is
                    // optional; one failing parameter disqualifies the whole constructor.
                    if (!CouldHaveInstance(constructorParameter.ParameterType) && !constructorParameter.IsOptional)
                    {
                        validConstructor = null;
                        break;
                    }
                }
                if (validConstructor != null)
                {
                    break;
                }
            }
            return validConstructor;
        }

        private bool CouldHaveInstance(Type requestedType)
        {
            // Only checks that a cached instance or a mapping exists for the exact type; it does
            // not check whether that type can actually be built.
            return _createdConcretes.ContainsKey(requestedType) || _registeredTypes.ContainsKey(requestedType);
        }
    }
}
