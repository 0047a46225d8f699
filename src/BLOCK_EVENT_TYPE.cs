/*
 * Shared string constant used as the event key for combo checking on drop arrival.
 */
using UnityEngine;

public class BLOCK_EVENT_TYPE
{
    public static string COMBO_CHECK_ON_DROP_ARRIVE = "combo_check_on_drop_arrive";
}
