namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// provides a delegate definition for a WorldCoordinatesChangedHandler
  /// </summary>
  public delegate void WorldCoordinatesChangedHandler(object sender, WorldCoordinatesChangedArgs args);
}
