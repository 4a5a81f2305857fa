/// <summary>
/// The site's shared helpers. The class list report constructs one and calls none yet.
/// </summary>
public class Commom
{
}
