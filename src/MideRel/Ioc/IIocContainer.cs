namespace MideRel.Ioc
{
    /// <summary>
    /// Container that maps source types to concrete types or instances.
    /// </summary>
    public interface IIocContainer
    {
        void Register<T, TConcrete>(TConcrete concreteInstance) where TConcrete : class, T;

        T Get<T>();
    }
}
