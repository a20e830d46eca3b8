/*
 * Holds the coin balance and persists it under "wallet". Each assignment through Value writes the
 * file at once, and that includes the assignment made in Load.
 */
using com.evnetec.infra.persistence;
using com.evnetec.smartturns.achievements;
using UnityEngine;

namespace com.evnetec.smartturns.core.player
{
	public class PlayerWallet
	{
		private int _value;
		private readonly FilePersistence<int> _persistence = new FilePersistence<int>();

		public int Value
		{
			get { return _value; }
			// Every balance change goes through here, so no deposit or withdrawal can be left
			// unsaved.
			private set
			{
				_value = value;
				Save();
			}
		}

		public void Load()
		{
			_persistence.Load("wallet");
			Value = _persistence.Data;
		}

		public void Save()
		{
			_persistence.Data = _value;
			_persistence.Save();
		}

		public void Deposit(int value)
		{
			Value = _value + value;
			// distribute the achievement
			Achievements.OnDeposit(value);
		}

		/// <summary>
		/// Refuses to overdraw. With a balance of 3, Withdraw(5) gives -2 and returns false, and
		/// the balance and file stay unchanged.
		/// </summary>
		public bool Withdraw(int value)
		{
			var newValue = _value - value;
			if (newValue < 0)
			{
				return false;
			}

			Value = newValue;
			return true;
		}
	}
}
