// Stand-in for the TableLayout UI asset: the procedure field templates name its namespace and use
// none of its members.
namespace TableLayout.Runtime
{
}
