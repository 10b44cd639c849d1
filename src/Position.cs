/*
 * Holds two integer positions, which setPositions fills from the first two array entries.
 */
using UnityEngine;

public class Position  {

	public int positionA;
	public int positionB;

    private int[] getPositions()
    {
        int[] positions = new int[2];

        positions[0] = positionA;
        positions[1] = positionB;

        return positions;
    }

    /// <summary>
    /// Reads indexes 0 and 1, so a shorter array throws IndexOutOfRangeException.
    /// </summary>
    public void setPositions(int[] positions)
    {
        positionA = positions[0];
        positionB = positions[1];
    }
}
