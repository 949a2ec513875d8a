/*
 * Holds one car archive and calls Notify each time RefreshCar replaces it.
 */
using UnityEngine;
using Base;

public class CarData : Data
{
    public static int ID = 665974591;

    public CarArchive Archive;

    public CarData() : base(ID)
    {
    }

    public void RefreshCar(CarArchive archive)
    {
        Archive = archive;
        Notify();
    }
}
