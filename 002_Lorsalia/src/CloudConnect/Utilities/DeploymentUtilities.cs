/*
 * Checks whether a grid deployment of partitions and backups fits the available machines and
 * containers, and stops the grid's processes by name. AssertDeploymentIsFeasible throws on the
 * first failed check, and DeploymentIsFeasible runs it and turns any exception into false.
 */
using System;
using System.Linq;
using Lorsalia.CloudConnect;
using Lorsalia.Utilities.Generic;


namespace Lorsalia.CloudConnect.Utilities
{
	///<summary>
	///      Utility methods related to deployment into the cloud/data center
	///</summary>
	public static class DeploymentUtilities
	{
		private static string[] sm_XapProcessNames =
		{
			"gs-agent",
			"gsm",
			"lus",
			"gsc",
			"gs-cli",
			"gs"
		};
		
		///<summary>
		///      Kills all processes that we can from XAP, including multiple gs.exe instances.
		///</summary>
		public static void KillXapProcesses()
		{
			ProcessManager.KillProcessesByName(sm_XapProcessNames);
		}


		public static void AssertDeploymentIsFeasible(
			int actualMachines, int partitions,
			int backups, int gscPerMachine,
			int instPerMachine, bool useMirror)
		{
			Debugging.AlwaysAssertNoStack(
				CloudConnectUtilitiesException.BackupsMustBeGreaterThan0,
				backups >= 0);
			Debugging.AlwaysAssertNoStack(
				CloudConnectUtilitiesException.InstPerMachineMustGreaterThan0,
				instPerMachine >= 0);
			Debugging.AlwaysAssertNoStack(
				CloudConnectUtilitiesException.PartitionsMustBeGreaterThan1,
				partitions >= 1);
			Debugging.AlwaysAssertNoStack(
				CloudConnectUtilitiesException.GscPerMachineMustBeGreaterThan1,
				gscPerMachine >= 1);
			Debugging.AlwaysAssertNoStack(
				CloudConnectUtilitiesException.NoGridMachinesFound,
				actualMachines > 0);

			// Each partition needs one container per copy, primary plus backups, and a mirror
			// takes one more: 4 partitions with 1 backup and a mirror need 9, so 3 machines with 2
			// containers each fail.
			int neededContainers =
				(backups + 1) * partitions;
			if (useMirror)
			{
				neededContainers++;
			}
			Debugging.AlwaysAssertNoStack(
					CloudConnectUtilitiesException.GridWouldHaveContainersButAreRequiredForStartup,
					neededContainers <= actualMachines * gscPerMachine, 
					actualMachines * gscPerMachine,
					neededContainers);
			// Zero places no per-machine limit, so all copies of a partition may share a machine
			// and one machine is enough.
			if (instPerMachine == 0)
			{
				instPerMachine = backups + 1;
			}
			// Copies of one partition are spread so no machine holds more than instPerMachine: 2
			// backups with 1 per machine need ceil(3/1) = 3 machines.
			int neededMachines = (int)Math.Ceiling(
				(backups + 1.0)/instPerMachine);
			Debugging.AlwaysAssertNoStack(
					CloudConnectUtilitiesException.MachinesAreRequired,
					neededMachines <= actualMachines,
					neededMachines);
		}

		public static bool DeploymentIsFeasible(
			int actualMachines, int partitions,
			int backups, int gscPerMachine,
			int instPerMachine, bool useMirror)
		{
			try
			{
				AssertDeploymentIsFeasible(actualMachines,
					partitions, backups, gscPerMachine,
					instPerMachine, useMirror);
				return true;
			}
			catch
			{
				return false;
			}
		}

	}
}
