/*
 * Holds integer direction codes where opposite directions differ only in sign, so negating north
 * (1) gives south (-1).
 */
using UnityEngine;

namespace Library {
    public class Constants {
        public Constants() {
        }
        public static int DIRECTION_NORTH = 1;
        public static int DIRECTION_SOUTH = -1;
        public static int DIRECTION_WEST = 2;
        public static int DIRECTION_EAST = -2;
    }
}
