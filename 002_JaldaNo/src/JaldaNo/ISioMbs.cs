/*
 * Declares one interface whose implementers supply two parameterless void operations.
 */
namespace JaldaNo
{
	#region Interfaces

	public interface ISioMbs
	{
		void EnsureRegister();
		void Terminate();

	}

	#endregion
}
