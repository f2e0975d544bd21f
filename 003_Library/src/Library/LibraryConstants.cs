/*
 * Direction codes in which each opposite direction is the negation of its partner, so negating a
 * code reverses it.
 */
using UnityEngine;

namespace Library
{
    public class LibraryConstants
    {
        public static int DIRECTION_NORTH = 1;
        public static int DIRECTION_SOUTH = -1;
        public static int DIRECTION_WEST = 2;
        public static int DIRECTION_EAST = -2;
    }
}
