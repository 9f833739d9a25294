namespace MAApp.Models
{
}
