/*
 * Holds login form input. DataAnnotations label the fields and make Username and Password
 * required, and Password is marked for password-style display.
 */
using System.ComponentModel.DataAnnotations;

namespace WebBraranexPacking.Models
{
    public sealed class Login
    {
        [Display(Name = "Username")]
        [Required(ErrorMessage = "Please enter your Password.")]
        public string Username { get; set; }

        [Display(Name = "Password")]
        [Required(ErrorMessage = "Please enter your Password.")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [Display(Name = "Remember me")]
        public bool Remember { get; set; }
    }
}
