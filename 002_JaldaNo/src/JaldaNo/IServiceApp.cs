/*
 * Declares the Start entry point that a service application implements.
 */
namespace JaldaNo
{
    public interface IServiceApp
    {
        void Start();
    }
}
