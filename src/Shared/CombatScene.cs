/*
 * Declares an empty internal class, CombatScene, with no members.
 */
namespace Shared 
{ 
	class CombatScene 
	{ 
	} 
} 
