/*
 * Declares no members of its own, so it behaves exactly as Genius.
 */
using UnityEngine;

namespace Solvenex
{
  public class DivineGuardianGenius : Genius
  {
  }
}
