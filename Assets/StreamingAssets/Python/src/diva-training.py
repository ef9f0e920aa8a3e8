"""Diva's voxel-learning training: fits the classifier on the labelled voxels' features and saves it.

Diva sends the data size and the number of arrays, then each array (name frame, then size bytes): LABEL first
(0 for an unlabelled voxel, else its class), then the enabled features. The classifier file (pickle) keeps
the feature names, the labelled voxels and the forest; a file that already holds the same features has its
voxels added to the new ones before the forest is fitted again.
"""
import os
import pickle
import sys

from diva_voxel_learning import arguments, connect, receive_arrays, receive_text, train

args = arguments()
with connect(args) as connection:
    size = int(receive_text(connection))
    arrays = receive_arrays(connection, int(receive_text(connection)), size)

labels = arrays.pop("LABEL")
names = list(arrays)
rows = [row for row, label in zip(zip(*arrays.values()), labels) if label]
classes = [label for label in labels if label]
if os.path.exists(args.classifier):
    with open(args.classifier, "rb") as file:
        old = pickle.load(file)
    if old["features"] == names:
        rows, classes = old["rows"] + rows, old["labels"] + classes
if not rows:
    sys.exit("No labelled voxels to train on")

classifier = {"features": names, "rows": rows, "labels": classes,
              "forest": train(rows, classes, args.classification_strength)}
# Written aside, then moved in place, so that the file is never seen half written.
with open(args.classifier + ".part", "wb") as file:
    pickle.dump(classifier, file)
os.replace(args.classifier + ".part", args.classifier)
