/// <summary>
/// Abstract base for game powers: it holds per-rank use arrays and text fields, and requires
/// subclasses to supply uses, title, description, type code and a UsePower action on a status
/// target.
/// </summary>
public abstract class Power
{
	protected int[] m_usesLeft;
	protected int[] m_maxUses;

	protected string m_title;

	protected string m_description;

	protected int powerType;
	
	public abstract int[] UsesLeft { get; set; }

	public abstract int[] MaxUses { get; }

	public abstract string Title { get; }

	public abstract string Description { get; }

	public abstract int PowerType { get; set; }

	public abstract void UsePower(IStatusTarget target);
}
