/*
 * What the screens ask of the headset support: search, pair, connect and disconnect. Results come
 * back through BluetoothSupport's events.
 */
namespace CookingCenter.BluetoothControls
{
    public interface IBluetoothSupport
    {
        void SearchBluetoothHeadsets();

        bool PairBluetoothHeadset(string HeadsetName, string Pin);

        bool ConnectBluetoothHeadset(string HeadsetName);

        bool DisconnectBluetoothHeadset();
    }
}
