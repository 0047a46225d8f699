/*
 * Spawner start-up that, in bring-down mode only, flags this generator when a flamingo-creation
 * signal names its own column.
 */
using UnityEngine;

public class SpecialBlockGenerator : BlockSpawner
{
    protected bool _isOnTimeCreateFlamingo;
    private void Start()
    {
        InitBlockCreationPro();
        AddObserver();
    }
    private void AddObserver()
    {
       if(Singleton<IngameDataStorage>.Instance.IsBringDownMode)
        {
            SignalManager<int>.AddListener(SIGNAL_START_CREATE_FLAMINGO, _flamingoListener = (col) =>
            {
                if (col == _col)
                {
                    _isOnTimeCreateFlamingo = true;
                }
            });
            return;
        }
       // Outside bring-down mode no listener is added, and RemoveAllListener is called for the
       // signal.
       SignalManager<int>.RemoveAllListener(SIGNAL_START_CREATE_FLAMINGO);
    }
}
