/// <summary>
/// Defines event handler types.
/// </summary>
namespace MinoTia.Security.ResourceSecurityProperties
{
    /// <summary>
    /// Represents the method that will handle the security event raised by the security tab.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="SecurityPropertiesEventArgs"/>.</param>
    public delegate void SecurityPropertiesEventHandler(object sender, SecurityPropertiesEventArgs e);
}
