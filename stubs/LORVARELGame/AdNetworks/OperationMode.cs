// Replacement of the framework's OperationMode: what the ads subsystem shows: every kind of ad (Default), no ads
// (NoAds, once the player paid them away), or only the rewarded videos the player asks for (UpsellVideosWithTimeout).
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum OperationMode { Default, NoAds, UpsellVideosWithTimeout }
}
