/// <summary>
/// Wraps an array of boards read from a collection response.
/// </summary>
public class CrozzleCollection {
    public CrozzleBoard[] valvirex;

    public override string ToString() {
        return "CrozzleCollection{" + valvirex + '}';
    }
}
