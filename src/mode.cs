/*
 * Application state values, defaulting to Start, plus a two-valued On/Off setting state.
 */
namespace AlviVan
{
  enum AppState {
    Start,
    Restart,
    Welocme,
    Vpn,
    About,
    KeySettings
  }
  
  enum SettingState {
    On,
    Off
  }

}
