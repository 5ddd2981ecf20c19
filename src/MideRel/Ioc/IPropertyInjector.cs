namespace MideRel.Ioc
{
    /// <summary>
    /// Fills properties of an object the container created or was given.
    /// </summary>
    public interface IPropertyInjector
    {
        void Inject(object target);
    }
}
