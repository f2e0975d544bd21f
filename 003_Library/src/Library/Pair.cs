/*
 * Holds an integer grid coordinate and compares it with another coordinate using the
 * LibraryConstants direction codes. comparePair reports a direction only when the two coordinates
 * share a row or a column.
 */
using UnityEngine;

namespace Library
{
    public class Pair
    {

        private int xVal;
        private int yVal;

        public void setXYVal(int x1, int y1)
        {
            xVal = x1;
            yVal = y1;
        }

        public int[] getPair()
        {
            return new int[] { xVal, yVal }; ;
        }

        public int getXVal()
        {
            return xVal;
        }

        public int getYVal()
        {
            return yVal;
        }

        public bool isOnLeft(Pair pair)
        {
            // Strictly smaller x only, so equal x gives false.
            if (xVal < pair.getXVal())
            {
                return true;
            }
            return false;
        }

        /**
	 * 
	 * @param pair2
	 *            Pair for comparison
	 * @return 1 if pair2 is top of pair1 else -1 if pair2 is bottom of pair1
	 */
        public int comparePair(Pair pair2)
        {
            // Stays 0 when neither x nor y matches, as for a diagonal neighbour.
            int returnEnum = 0;
            if (xVal == pair2.getXVal())
            {
                // For example, this (2,3) against (2,5): 3 < 5 gives -1, which is DIRECTION_SOUTH.
                // Identical pairs fall to the else branch and give DIRECTION_NORTH.
                if (yVal < pair2.getYVal())
                {
                    returnEnum = -1 * LibraryConstants.DIRECTION_NORTH;
                }
                else
                {
                    returnEnum = LibraryConstants.DIRECTION_NORTH;
                }
            }
            else if (yVal == pair2.getYVal())
            {
                // For example, this (5,1) against (2,1): 5 > 2 gives DIRECTION_WEST (2). A smaller
                // x gives -2, which is DIRECTION_EAST.
                if (xVal > pair2.getXVal())
                {
                    returnEnum = LibraryConstants.DIRECTION_WEST;
                }
                else
                {
                    returnEnum = -1 * LibraryConstants.DIRECTION_WEST;
                }
            }
            return returnEnum;

        }


        public string toString()
        {
            // Joins the values with an underscore, so (3,-4) becomes "3_-4".
            return $"{xVal}_{yVal}";
        }
    }
}
