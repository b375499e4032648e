/// <summary>
/// Exposes the HUDManager singleton and its healthbar toggle as a manager action.
/// </summary>
public class HUDManagerAction : ManagerActionBase {
    public override object GetInstanceObject () {
        return HUDManager.Instance;
    }

    public void ToggleHealthbars() { HUDManager.Instance.ToggleHealthbars(); }
}
