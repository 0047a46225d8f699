/*
 * Lets callers set and read the hit points of blocks that track them.
 */
using UnityEngine;

public interface IHPBlock {

	void SetHP(int hp);
	int GetHP();

}
