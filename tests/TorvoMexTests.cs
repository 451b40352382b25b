using System;
using System.Windows.Forms;
using MapLibNET;
using Xunit;

namespace Tests
{
	public class TorvoMexTests
	{
		/// <summary>
		/// T1: the window opens as Program starts it, its datum list holds the 27 datums and
		/// WGS 84 (datum code 1) is chosen.
		/// </summary>
		[Fact]
		public void StartShowsDatumListWithWgs84Chosen()
		{
			using (TorvoMex.Form1 form = new TorvoMex.Form1())
			{
				form.Show();
				Application.DoEvents();
				Assert.True(form.Visible);
				Assert.NotNull(form.Icon);
				ComboBox datums = (ComboBox)form.Controls.Find("cboDatum", true)[0];
				Assert.Equal(27, datums.Items.Count);
				Assert.Equal(0, datums.SelectedIndex);
				Assert.Equal("WGS 84", datums.SelectedItem);
				Assert.Equal("ED 50 DENMARK", datums.Items[26]);
				form.Close();
			}
		}

		/// <summary>
		/// A failed library call throws from m_check_error with the library's number and text, and
		/// the next good call on the same object no longer throws.
		/// </summary>
		[Fact]
		public void FailedCallThrowsLibraryErrorNumberAndText()
		{
			zPosition position = new zPosition();
			Exception e = Assert.Throws<Exception>(() => position.Latitude = 100.0);
			Assert.Equal("[10003] Invalid latitude", e.Message);
			position.Latitude = 51.5;
		}
	}
}
