/// <summary>
/// Wraps a single board read from a response.
/// </summary>
public class SpecificCrozzle {
    public CrozzleBoard crozzle;

    public override string ToString() {
        return "CrozzleCollection{" + crozzle + '}';
    }
}
