using UnityEngine;

namespace ly
{
	/// <summary>
	/// Each action returns whether the controlled object accepted the command.
	/// </summary>
	public interface IControlDelegate
	{
		bool Stop();

		bool WalkTo(Vector3 dst);

		bool WalkAlong(Vector3 dir);

		bool Attack(uint skillID);

		bool RunAlong(Vector3 dir);

		bool Jump(Vector3 dir);

		void Beattacked(Skill.Damage dam);
	}
}
