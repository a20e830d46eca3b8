/*
 * Declares the contract for a lives counter with a maximum, a change event, setup overloads, and
 * operations to gain or lose a life.
 */
namespace com.evnetec.infra.health
{
	public interface IPlayerHealth
	{
		event System.Action<bool, int> Changed;
		
		int Lives { get; }
		int MaxLives { get; }
		bool IsMaxed { get; }
		bool IsAlive { get; }

		void Setup(int maxLives);
		void Setup(int startLives, int maxLives);
		void AddLife();
		bool LoseLife();
	}
}
