using System;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
	readonly ITestOutputHelper output;
	public Scratch(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void scratch()
	{
		using (var play = new Play())
		{
			foreach (string line in System.IO.File.ReadAllLines("/tmp/scratch/in.txt"))
			{
				string s = play.run(line);
				if (line.StartsWith("wait") || line.StartsWith("screen") || line.StartsWith("hold")) output.WriteLine("> " + line + "\n" + s);
			}
			System.IO.File.WriteAllText("/tmp/scratch/log.txt", play.logged());
		}
	}
}
