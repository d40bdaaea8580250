/*
 * A person's first and last name, held as two independent strings.
 */
namespace lormeZo.Service.Contracts.Data
{
    public class Creator
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
    }
}
