using Fortress.tools;

namespace Fortress.demoForm
{
	// Shown when the free edition is asked to open an encrypted file
	public class DemoForm : MessageForm
	{
		public DemoForm() : base("Fortress **FREE VERSION**", "Opening an encrypted (.enc) file is part of the full version of Fortress. Use Help > Purchase to buy it.")
		{
		}
	}
}
