using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DAVLoader.Tests
{
	public class StartTests
	{
		[Fact]
		public void D1_MainWindowOpensWithAutostartOff()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain form = MainWindow.Open())
			{
				Assert.Equal("Autostart = false.\r\n", MainWindow.Notes(form));
				Assert.Equal("DAVLoader", form.Text);
			}
		}
	}
}
