/*
 * What a tutorial step (TStacio) runs once when it activates.
 */

public delegate void Milestone();
