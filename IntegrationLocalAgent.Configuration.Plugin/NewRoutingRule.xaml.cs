/*
 * A WPF dialog for creating or editing a routing rule. The constructor splits optional
 * pipe-separated key=value text and passes each pair to SetData, which finds the matching
 * txt-prefixed control by reflection and fills it; null data opens a blank "New" dialog. The OK
 * button enables only when the required text fields are filled, and OK closes with DialogResult
 * true only if the vendor interface ID parses as a GUID.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Serialization;

namespace IntegrationLocalAgent.Configuration.Plugin
{
    /// <summary>
    /// Interaction logic for NewRoutingRule.xaml
    /// </summary>
	public partial class NewRoutingRule : Window
	{
	    public NewRoutingRule( string data )
	    {
	        this.InitializeComponent();
	        if( data != null )
	        {
	            foreach( string pair in data.Split( '|' ) )
	            {
	                // The limit of 2 keeps any further '=' inside the value. A pair with no '='
	                // yields one element, and parts[1] then throws IndexOutOfRangeException.
	                string[] parts = pair.Split( new[] { '=' }, 2 );
	                // A key "Name" targets field "txtName"; the lookup ignores case, and keys with
	                // no matching field are skipped.
	                this.SetData( "txt" + parts[ 0 ], parts[ 1 ] );
	            }
	            this.Title = "Edit Routing Rule";
	        }
	        else
	            this.Title = "New Routing Rule";
	    }

	    private void Text_TextChanged( object sender, TextChangedEventArgs e )
	    {
            // All seven text fields must be non-empty; check boxes, combo boxes and date pickers
            // are not checked.
            this.btnOk.IsEnabled = txtName.Text.Length > 0 && txtMSH3.Text.Length > 0 && txtMSH6.Text.Length > 0 && txtAccountID.Text.Length > 0 && txtVendorInterfaceID.Text.Length > 0 && txtUserName.Text.Length > 0 && txtPassword.Text.Length > 0;
	    }

	    private void SetData( string name , Object data )
	    {
	        // IgnoreCase lets a key match the field name regardless of case; only non-public
	        // instance fields are searched.
	        var f = this.GetType().GetField( name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase );
            if( f == null ) return;
	        var ctrl = f.GetValue( this );
	        if( ctrl != null )
	        {
	            if( ctrl is TextBox )
	                ( (TextBox)ctrl ).Text = data.ToString();
	            else if( ctrl is CheckBox )
	            {
	                // An empty value means unchecked; any text other than true or false, in any
	                // case, makes bool.Parse throw FormatException.
	                if( string.IsNullOrEmpty( data.ToString() ) )
	                    data = "false";
	                ( (CheckBox)ctrl ).IsChecked = bool.Parse( data.ToString() );
	            }
	            else if( ctrl is ComboBox )
	            {
	                ComboBox cb = (ComboBox)ctrl;
	                bool foundValue = false;
	                foreach( ComboBoxItem item in cb.Items )
	                {
	                    // Matching tries each item's Tag first, then its displayed Content, both
	                    // case-insensitive; if neither matches, the selection stays unchanged.
	                    if( item.Tag != null && item.Tag.ToString().ToLower() == data.ToString().ToLower() )
	                    {
	                        cb.SelectedItem = item;
	                        foundValue = true;
	                        break;
	                    }
	                }
	                if( !foundValue )
	                    foreach( ComboBoxItem item in cb.Items )
	                    {
	                        if( item.Content.ToString().ToLower() == data.ToString().ToLower() )
	                        {
	                            cb.SelectedItem = item;
	                            foundValue = true;
	                            break;
	                        }
	                    }
	            }
	            else if( ctrl is Xceed.Wpf.Toolkit.DateTimePicker )
	            {
	                Xceed.Wpf.Toolkit.DateTimePicker dt = (Xceed.Wpf.Toolkit.DateTimePicker)ctrl;
	                DateTime actual;
	                // An unparseable date leaves the picker's current value unchanged.
	                if( DateTime.TryParse( data.ToString(), out actual ) )
	                    dt.Value = actual;
	            }
	        }
	    }

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
		    Guid vendorInterfaceID;
		    // Emptiness is already enforced by the OK button state, so only the GUID format is
		    // validated here.
		    if( !Guid.TryParse( this.txtVendorInterfaceID.Text, out vendorInterfaceID ) )
		    {
		        MessageBox.Show( "Vendor Interface ID is not a valid GUID", "Invalid Vendor Interface ID", MessageBoxButton.OK, MessageBoxImage.Error );
		        return;
            }
		    DialogResult = true;
		    Close();
		}

		private void button2_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

        private void NumericTextBox_PreviewTextInput( object sender , System.Windows.Input.TextCompositionEventArgs e )
        {
            foreach( char c in e.Text )
            {
                // One non-digit character rejects the whole input, so "1a" inserts nothing.
                if( !char.IsDigit( c ) )
                {
                    e.Handled = true;
                    return;
                }
            }
        }
	}
}
