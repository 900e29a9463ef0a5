/*
 * Create takes an interface type, a class type and arguments, while Resolve takes only an
 * interface type.
 */
namespace LaunchPad.Business.Dependencies
{
    public interface IGenericFactory
    {
        I Create<I, C>(params object[] args);
        I Resolve<I>();
    }
}
